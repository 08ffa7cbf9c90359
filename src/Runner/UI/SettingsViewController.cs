/*
 * Runs the settings screen: sound and music toggles, a push-notification slider stored as "1" or
 * "0" under AllowNotification, a Facebook login button, and an info panel showing the version.
 * SettingsView only holds the scene references that the controller drives. Handlers are added in
 * viewWillAppear and removed in viewWillDisAppear. Tween finish callbacks chain the transitions,
 * either closing the screen or swapping the settings and info panels.
 */
using Runner.Music;
using UnityEngine;
using Runner.Social.CalvevelFacebook;
using System.Collections.Generic;
using static HelpScripts;
using static Stats;

namespace Runner.UI
{ 
    /// <summary>
    /// Inspector-assigned references to the settings prefab's widgets, panels and tweens, with no
    /// logic of its own.
    /// </summary>
    public class SettingsView : MonoBehaviour
    {
        public UIButton btnClose;
        public UIButton btnCloseInfo;
        public UIButton btnInfo;
        public UIButton btnRestore;
        public ToggleBtn.UIToggleStateBtnWithLabel btnFacebook;
        public UIButtonColor btnSound, btnMusic;
        public UISlider sliderPush;
        public UILabel LabelVersion;
        public ToggleBtn.UIToggleStateBtn iconSound, iconMusic;
        public UISprite btnClear;
        public GameObject goSettings,goInformation;
        public TweenAlpha tw_alpha_bg, tw_alpha,tw_alpha_info;
        public TweenScale tw_scale,tw_scale_info;
    }

    public class SettingsViewController : ViewControllerBase
    {
        private SettingsView settingsView;
        /// <summary>
        /// Lets onSliderChange ignore its first call, so only later changes toggle the stored
        /// setting.
        /// </summary>
        private bool Firstlunch = true;
        public SettingsViewController(UIRoot uiRoot)
        {
            this.m_uiRoot = uiRoot;
            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.SettingsPrefab);
            settingsView = viewObject.GetComponent<SettingsView>();
            Statistics.CustomEventWithParametrs(Stats.Events.UI, new Dictionary<string, string>() { { "Open Window", " Settings" } });
            
            // Nothing here removes this handler, so it runs on each finish of tw_scale until a
            // Clear on its onFinished list drops it, as Close and OnBtnCloseInfoClick do.
            settingsView.tw_scale.AddOnFinished(() =>
            {
                GameInputManager.TurnOffTouch(false);
            });



            // The slider starts at 1 only when the stored value is exactly "1", and at 0 for
            // anything else, including no value.
            if (DbHelper.GetGameAndPlayerSettings("AllowNotification",DbHelper.Tables.PlayerSettings) == "1")
            
                settingsView.sliderPush.value = 1f;
            
            else
                
                settingsView.sliderPush.value = 0f;
            
        }
            

        public override void viewWillBackAction()
        {
            this.navigationController.popViewController();

        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();
            settingsView.iconSound.isEnabled = SoundsManager.isSoundEnabled;
            settingsView.iconMusic.isEnabled = SoundsManager.isMusicEnabled;
            settingsView.btnClose.isEnabled = true;
            // Cleared in viewWillDisAppear, so only one delegate is registered at a time.
            settingsView.sliderPush.onChange.Add(new EventDelegate(onSliderChange));
            UIEventListener.Get(settingsView.btnInfo.gameObject).onClick += OnBtnInfoClick;
            UIEventListener.Get(settingsView.btnClose.gameObject).onClick += onBtnCloseClick;
            UIEventListener.Get(settingsView.btnMusic.gameObject).onClick += onBtnMusicClick;
            UIEventListener.Get(settingsView.btnSound.gameObject).onClick += onBtnSoundClick;
            UIEventListener.Get(settingsView.btnCloseInfo.gameObject).onClick+= OnBtnCloseInfoClick;
            SocialNetworkingManager.OnFacebookLogin += OnFacebookLogin;
            SocialNetworkingManager.OnFacebookLoginFail += OnFacebookLoginFail;

            // The login events are subscribed just before this, so later login results keep the
            // state set here current.
            SetFacebookBtnState();
            UIEventListener.Get(settingsView.btnFacebook.gameObject).onClick += onBtnFacebookClick;
            UpdatePushSlider();

        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            UIEventListener.Get(settingsView.btnInfo.gameObject).onClick -= OnBtnInfoClick;
            UIEventListener.Get(settingsView.btnClose.gameObject).onClick -= onBtnCloseClick;
            UIEventListener.Get(settingsView.btnMusic.gameObject).onClick -= onBtnMusicClick;
            UIEventListener.Get(settingsView.btnSound.gameObject).onClick -= onBtnSoundClick;
            UIEventListener.Get(settingsView.btnCloseInfo.gameObject).onClick -= OnBtnCloseInfoClick;
            UIEventListener.Get(settingsView.btnFacebook.gameObject).onClick -= onBtnFacebookClick;
            settingsView.sliderPush.onChange.Clear();
            RemoveFacebookEventListeners();

        }
        private void OnBtnInfoClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            // Clearing first removes the panel-swap handler left by OnBtnCloseInfoClick, so
            // playing forward does not hide the info panel again as soon as it finishes.
            settingsView.tw_alpha_info.onFinished.Clear();
            settingsView.tw_alpha_info.PlayForward();
            settingsView.tw_scale_info.PlayForward();
            settingsView.goInformation.SetActive(true);
            // The "#" placeholder is replaced on the first open; after that the text has none left
            // and stays as it is.
            settingsView.LabelVersion.text = settingsView.LabelVersion.text.Replace("#", AppSettings.Version);
            settingsView.goSettings.SetActive(false);
        }
        private void OnBtnCloseInfoClick(GameObject sender)
        {
            
             
            SoundsManager.PlaySoundButtonClick();
            // The swap back to the settings panel waits for the reverse alpha tween. Clearing
            // tw_scale's handlers there also drops the touch handler added in the constructor.
            settingsView.tw_alpha_info.AddOnFinished(()=>
            {
                settingsView.tw_scale.onFinished.Clear();
                settingsView.goSettings.SetActive(true);
                settingsView.goInformation.SetActive(false);
            });
            settingsView.tw_scale_info.PlayReverse();
            settingsView.tw_alpha_info.PlayReverse();
        }
        public void Close()
        {
            // The pop waits for the reverse scale tween, and the handlers are cleared inside the
            // callback so that a later play of tw_scale does not pop again.
            settingsView.tw_scale.AddOnFinished(() =>
            {
                settingsView.tw_scale.onFinished.Clear();
                viewWillBackAction();
            });
            settingsView.tw_alpha_bg.PlayReverse();
            settingsView.tw_alpha.PlayReverse();
            settingsView.tw_scale.PlayReverse();
        }


        /// <summary>
        /// Every call after the first flips the stored value between "1" and "0" regardless of the
        /// slider position, then refreshes the sprite.
        /// </summary>
        public void onSliderChange()
        {
            if (Firstlunch)
            {
                
                Firstlunch = false;
                return;
            }

            if (DbHelper.GetGameAndPlayerSettings("AllowNotification", DbHelper.Tables.PlayerSettings) == "1")
                DbHelper.SaveNow("AllowNotification", "0", DbHelper.Tables.PlayerSettings);
            else
                DbHelper.SaveNow("AllowNotification", "1", DbHelper.Tables.PlayerSettings);


            UpdatePushSlider();

        }


        private void UpdatePushSlider()
        {
            // A stored "1" shows the Push_Disable sprite, and any other value shows Push_Enable.
            if (DbHelper.GetGameAndPlayerSettings("AllowNotification", DbHelper.Tables.PlayerSettings) == "1")
                ((UISprite)settingsView.sliderPush.backgroundWidget).spriteName = "Push_Disable";
            else
                ((UISprite)settingsView.sliderPush.backgroundWidget).spriteName = "Push_Enable";

        }

        private void onBtnCloseClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            Close();


        }

        private void onBtnSoundClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            // The icon is toggled first, and its new state is what gets stored and reported.
            settingsView.iconSound.toggleEnableState();
            SoundsManager.SetSoundState = settingsView.iconSound.isEnabled;
            if (Statistics != null)
                Statistics.CustomEventWithParametrs(Stats.Events.Change_sound_setting, new Dictionary<string, string>() { { "Sound", settingsView.iconSound.isEnabled.ToString() } });
                    
        }

        private void onBtnMusicClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            settingsView.iconMusic.toggleEnableState();
            SoundsManager.SetMusicState = settingsView.iconMusic.isEnabled;
            if (Statistics != null)
                Statistics.CustomEventWithParametrs(Stats.Events.Change_music_setting, new Dictionary<string, string>() { { "Music", settingsView.iconMusic.isEnabled.ToString() } });
        }

        private void onBtnFacebookClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            // No logout event is handled here, so the button is re-enabled directly; login results
            // come back through OnFacebookLogin or OnFacebookLoginFail.
            if (SocialNetworkingManager.isLogged)
            {
                SocialNetworkingManager.Logout();
                settingsView.btnFacebook.isEnabled = true;
            }
            else
            {
                
                SocialNetworkingManager.Login();
            }

        }

        private void OnFacebookLogin()
        {
           
            SetFacebookBtnState();
            
        }

        private void OnFacebookLoginFail()
        {
            SetFacebookBtnState();

        }

        private void SetFacebookBtnState()
        {
            // The button is enabled only while logged out.
            settingsView.btnFacebook.isEnabled = !SocialNetworkingManager.isLogged;
        }

        private void RemoveFacebookEventListeners()
        {
            SocialNetworkingManager.OnFacebookLogin -= OnFacebookLogin;
            SocialNetworkingManager.OnFacebookLoginFail -= OnFacebookLoginFail;
        }

    }
}
