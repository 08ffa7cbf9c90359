/*
 * Controls the Facebook pop-up, which offers a 7500-coin reward for logging in. If the player has
 * ever logged in, the button already reads Claim Reward. Otherwise the controller listens for a
 * Facebook login and relabels the button when it happens. Once the player is or has been logged
 * in, both the close and login buttons grant the reward, record it in player settings and close
 * with reverse tweens. Without a login, close just closes and the login button starts the login.
 */
using Runner.Music;
using UnityEngine;

namespace Runner.UI
{
    public class FacebookPopUpController : ViewControllerBase
    {
        private FacebookPopUpView facebookPopUpView;

        public FacebookPopUpController(UIRoot uiRoot)
        {
            m_uiRoot = uiRoot;
            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.FacebookPopUp);
            facebookPopUpView = viewObject.GetComponent<FacebookPopUpView>();
            if (SocialNetworkingManager.everLogged)
            {
                facebookPopUpView.spriteInButton.gameObject.SetActive(false);
                facebookPopUpView.buttonText.text = "Claim Reward!";
                facebookPopUpView.buttonText.fontSize = 120;
            }
            else
            {
                // Unhooked again in viewWillDisAppear.
                SocialNetworkingManager.OnFacebookLogin += FacebookLogin;
            }
        }

        /// <summary>
        /// The scale tween's finish pops the controller, and the callback clears itself first so it
        /// runs once. All three tweens play backwards together.
        /// </summary>
        public void Close()
        {
            facebookPopUpView.tw_scale.AddOnFinished(() =>
            {
                facebookPopUpView.tw_scale.onFinished.Clear();
                viewWillBackAction();
            });
            facebookPopUpView.tw_alpha_bg.PlayReverse();
            facebookPopUpView.tw_alpha.PlayReverse();
            facebookPopUpView.tw_scale.PlayReverse();
        }

        public override void viewWillBackAction()
        {
            navigationController.popViewController();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();
            UIEventListener.Get(facebookPopUpView.btnClose.gameObject).onClick += onBtnClose;
            UIEventListener.Get(facebookPopUpView.btnLogIn.gameObject).onClick += onBtnLogIn;
        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            QueueManager.IngoreUpdateAfterClosePopUp = true;
            UIEventListener.Get(facebookPopUpView.btnClose.gameObject).onClick -= onBtnClose;
            UIEventListener.Get(facebookPopUpView.btnLogIn.gameObject).onClick -= onBtnLogIn;
            SocialNetworkingManager.OnFacebookLogin -= FacebookLogin;
        }

        /// <summary>
        /// Applies the same relabelling as the constructor's logged-in branch, for a login that
        /// completes while the pop-up is open.
        /// </summary>
        private void FacebookLogin()
        {
            facebookPopUpView.spriteInButton.gameObject.SetActive(false);
            facebookPopUpView.buttonText.text = "Claim Reward!";
            facebookPopUpView.buttonText.fontSize = 120;
        }

        private void ClaimReward(GameObject sender)
        {
        }

        void onBtnClose(GameObject sender)
        {
            // Pays when logged in now or at any time before, so even closing after a login still
            // grants the 7500 coins.
            if (SocialNetworkingManager.isLogged || SocialNetworkingManager.everLogged)
            {
                SoundsManager.PlaySoundMissionDone();
                Assets.Sources.Managers.NotificationManager.GetReward = true;
                // Stores Reward = 1 in player settings immediately, before the coins are added.
                DbHelper.SaveNow("Reward", 1, DbHelper.Tables.PlayerSettings);
                DataManager.playerState.AddCoinCount(7500);
                Close();
            }
            else
            {
                SoundsManager.PlaySoundButtonClick();
                Close();
            }
        }

        /// <summary>
        /// When not logged in, this only starts the login; the relabelled button must be pressed
        /// again to claim.
        /// </summary>
        void onBtnLogIn(GameObject sender)
        {
            if (SocialNetworkingManager.isLogged || SocialNetworkingManager.everLogged)
            {
                SoundsManager.PlaySoundMissionDone();
                Assets.Sources.Managers.NotificationManager.GetReward = true;
                DbHelper.SaveNow("Reward", 1, DbHelper.Tables.PlayerSettings);
                DataManager.playerState.AddCoinCount(7500);
                Close();

                return;
            }
            SoundsManager.PlaySoundButtonClick();
            SocialNetworkingManager.Login();
        }
    }
}
