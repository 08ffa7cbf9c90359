/*
 * Opens the invite popup over the save-me screen. The constructor instantiates the prefab, gives
 * the candidate friends to InvitableFriendListView and calls Init. Appearing hides the save-me
 * screen and wires the close button. Disappearing shows the save-me screen again, restarts its
 * radial progress and progress bar, and unwires the button. Close pops only this controller once
 * the reverse scale tween ends, and viewDidDisAppear disposes the rows.
 */
using UnityEngine;
using UnityEngine.UI;
using Runner.Social.CalvevelFacebook;

namespace Runner.UI
{
    public class InvitePopUpController : ViewControllerBase
    {
        private InvitePopUpView InvitefriendView;
        private bool ADEnable;
        private GameObject SaveMeScreen;
        public InvitePopUpController(UIRoot uiRoot, GameObject saveMeScreen, System.Collections.Generic.List<UserInfo> allowForInviteFriends)
        {
            m_uiRoot = uiRoot;
            SaveMeScreen = saveMeScreen;
            
            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.InvitePopUp);
            InvitefriendView = viewObject.GetComponent<InvitePopUpView>();
            // Must come before Init, which builds rows from this list. The list is shared with the
            // caller, and Dispose later clears it.
            InvitefriendView.friendListView.AllowForInviteFriends = allowForInviteFriends;
            InvitefriendView.friendListView.Init();
        }

        /// <summary>
        /// Unlike the friends window, this triggers the game finish whenever the previous state is
        /// OnPlayerDead, without checking the current state.
        /// </summary>
        public override void viewWillBackAction()
        {
            navigationController.popToRootController();
            if (GameManager.previousGameState == GameManager.GameStateEnum.OnPlayerDead)
            {
                GameManager.TriggerGameFinished();
            }
        }


        public override void viewWillAppear()
        {
            base.viewWillAppear();
            SaveMeScreen.SetActive(false);

            UIEventListener.Get(InvitefriendView.btnClose.gameObject).onClick += onBtnClose;
        }

        public void Close()
        {
            InvitefriendView.tw_scale.AddOnFinished(delegate
            {
                InvitefriendView.tw_scale.onFinished.Clear();
                navigationController.popViewController();
            });

            InvitefriendView.tw_alpha_bg.PlayReverse();
            InvitefriendView.tw_alpha.PlayReverse();
            InvitefriendView.tw_scale.PlayReverse();
        }

        /// <summary>
        /// Called from viewWillDisAppear, so the save-me screen and its progress resume as the
        /// popup leaves.
        /// </summary>
        void ReInitSaveMeView()
        {
            SaveMeScreen.SetActive(true);
            SaveMeScreen.GetComponent<SaveMeView>().StartRadialProgress();
            SaveMeScreen.GetComponent<SaveMeView>().AllowProgressBarUP();
        }
        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            ReInitSaveMeView();
            UIEventListener.Get(InvitefriendView.btnClose.gameObject).onClick -= onBtnClose;
        }


        private void onBtnClose(GameObject sender)
        {
            Music.SoundsManager.PlaySoundButtonClick();
            Close();
        }

        public override void viewDidDisAppear()
        {
            base.viewDidDisAppear();
            InvitefriendView.friendListView.Dispose();
        }

    }
}
