/*
 * Controls the pause screen. It builds the view from the pause prefab, disables the pause button
 * and initialises the mission list once. On each appearance it refreshes the run's score, coins,
 * keys and multiplier, syncs the sound and music toggles and wires the buttons; disappearance
 * undoes every hook. Resume pops the screen, and Home unwinds to the root controller and reports
 * the game finished. The sound and music buttons flip their toggle, apply it to SoundsManager and,
 * when a Statistics object exists, log the new setting.
 */
using System.Collections.Generic;
using Runner.Music;
using UnityEngine;

namespace Runner.UI
{
    public class PauseViewController : ViewControllerBase
    {
        PauseView pauseView;

        public PauseViewController(UIRoot uiRoot)
        {
            m_uiRoot = uiRoot;
            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.PausePrefab);
            pauseView = viewObject.GetComponent<PauseView>();         
            pauseView.btnPause.isEnabled = false;

            pauseView.missionListView.Init();
        }

        public override void viewWillBackAction()
        {
            navigationController.popViewController();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();

            pauseView.missionListView.EnableView();
            // Changes in the mission list refresh the labels, so the values stay current while
            // paused.
            pauseView.missionListView.onChange += updateTextFields;

            updateTextFields();

            pauseView.iconSound.isEnabled = SoundsManager.isSoundEnabled;
            pauseView.iconMusic.isEnabled = SoundsManager.isMusicEnabled;

            UIEventListener.Get(pauseView.btnHome.gameObject).onClick += onBtnHomeClick;
            UIEventListener.Get(pauseView.btnMusic.gameObject).onClick += onBtnMusicClick;
            UIEventListener.Get(pauseView.btnSound.gameObject).onClick += onBtnSoundClick;
            UIEventListener.Get(pauseView.btnResume.gameObject).onClick += onBtnResumeClick;
        }

        public void updateTextFields()
        {
            // The score is truncated to an int, so 1234.9 shows as 1234; [b] is NGUI bold markup.
            pauseView.labelScore.text = "[b]" + ((int)DataManager.playerState.CurrentScores).ToString();
            pauseView.labelCoins.text = "[b]" + DataManager.playerState.CoinCountTotal.ToString();
            pauseView.labelKeys.text = "[b]" + DataManager.playerState.KeyCount.ToString();
            pauseView.labelMultipler.text = "[b]x" + DataManager.playerState.PlayerMultiplier.ToString();
            
            // The multiplier label uses the bonus colour while an extra multiplier is active, and
            // white otherwise.
            pauseView.labelMultipler.color = DataManager.playerState.isAdditionalMultiplerActive ? GUIManager.sharedInstance.labelBonusMultiplerColor : Color.white;

            pauseView.dailyRuneController.UpdateDayInfo();
        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();

			pauseView.missionListView.onChange -= updateTextFields;
			pauseView.missionListView.DisableView();

            UIEventListener.Get(pauseView.btnHome.gameObject).onClick -= onBtnHomeClick;
            UIEventListener.Get(pauseView.btnMusic.gameObject).onClick -= onBtnMusicClick;
            UIEventListener.Get(pauseView.btnSound.gameObject).onClick -= onBtnSoundClick;
            UIEventListener.Get(pauseView.btnResume.gameObject).onClick -= onBtnResumeClick;
        }

        void onBtnHomeClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();    
            // Unwinds to the root controller, then raises the finished event, which listeners such
            // as PopUpGetBonusView use to close.
            navigationController.popToRootController();
            GameManager.TriggerGameFinished();
        }

        void onBtnSoundClick(GameObject sender)
        {
			SoundsManager.PlaySoundButtonClick();               
            // The icon is toggled first, and its new state is what SoundsManager and the
            // statistics event receive; turning sound off logs Sound = False.
            pauseView.iconSound.toggleEnableState();

            SoundsManager.SetSoundState = pauseView.iconSound.isEnabled;
            if (Stats.Statistics != null)
            {
                Stats.Statistics.CustomEventWithParametrs(
                    Stats.Events.Change_sound_setting,
                    new Dictionary<string, string> { { "Sound", pauseView.iconSound.isEnabled.ToString() } }
                );
            }
        }

        void onBtnMusicClick(GameObject sender)
        {
			SoundsManager.PlaySoundButtonClick();               
            // Same order as the sound button: toggle first, then apply and log the new state as
            // Music.
            pauseView.iconMusic.toggleEnableState();

            SoundsManager.SetMusicState = pauseView.iconMusic.isEnabled;
            if (Stats.Statistics != null)
            {
                Stats.Statistics.CustomEventWithParametrs(
                    Stats.Events.Change_music_setting,
                    new Dictionary<string, string> { { "Music", pauseView.iconMusic.isEnabled.ToString() } }
                );
            }
        }

        void onBtnResumeClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            // Resume just pops this screen through viewWillBackAction.
            viewWillBackAction();
        }
    }
}
