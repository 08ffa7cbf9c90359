using System.Collections.Generic;
using Runner.Missions;
using Runner.Music;
using UnityEngine;
using static Stats;

namespace Runner.UI
{
    /// <summary>
    /// Missions screen from the main menu: the active missions with their skip buttons, the
    /// multiplier and how many missions are left to the next one.
    /// </summary>
    public class MissionViewController : ViewControllerBase
    {
        private MissionsView missionsView;

        public MissionViewController(UIRoot uiRoot)
        {
            m_uiRoot = uiRoot;
            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.MissionsPrefab);
            missionsView = viewObject.GetComponent<MissionsView>();
            Statistics.CustomEventWithParametrs(Events.UI, new Dictionary<string, string>(1) { { "Open Window", "Missions" } });

            missionsView.missionListView.Init();

            // The main menu turned touch off before sliding out; it comes back once this panel is
            // in place.
            missionsView.tweenPanel.AddOnFinished(() => GameInputManager.TurnOffTouch(false));
            GUIManager.nativeBack += Close;
        }

        public override void viewWillBackAction()
        {
            navigationController.popViewController();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();
            missionsView.missionListView.EnableView();
            missionsView.missionListView.onChange += UpdateTextFields;
            UpdateTextFields();
            UIEventListener.Get(missionsView.btnHome.gameObject).onClick += onBtnHomeClick;
        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            missionsView.missionListView.onChange -= UpdateTextFields;
            missionsView.missionListView.DisableView();
            UIEventListener.Get(missionsView.btnHome.gameObject).onClick -= onBtnHomeClick;
        }

        private void UpdateTextFields()
        {
            missionsView.labelCoins.text = "[b]" + DataManager.playerState.CoinCountTotal;
            missionsView.labelCurrentMultipler.text = "[b]x" + DataManager.playerState.PlayerMultiplier;
            missionsView.labelProgressMissionSet.text = "[b]" + MissionManager.sharedInstance.GetCurrentCountMissionToNewMultipler() +
                " OF " + MissionManager.sharedInstance.GetCountMissionToNewPlayerLevel() + " COMPLETE";
        }

        private void onBtnHomeClick(GameObject sender)
        {
            Close();
        }

        /// <summary>
        /// Slides the panel out with touch off, then pops; the main menu slides its buttons back
        /// in and turns touch on again.
        /// </summary>
        private void Close()
        {
            SoundsManager.PlaySoundButtonClick();
            GUIManager.nativeBack -= Close;
            GameInputManager.SetTouchEnabledState(false);
            missionsView.tweenPanel.onFinished.Clear();
            missionsView.tweenPanel.AddOnFinished(() => navigationController.popViewController());
            missionsView.tweenPanel.PlayReverse();
        }
    }
}
