/*
 * Asks the player yes or no in the save popup. Yes shows the loading screen, stores
 * notSynchronized as 2, calls SetThisApplicationIDLikeMain and pops the controller at once without
 * animation. No saves achievements for a signed-in Facebook user and closes with the reversed fade
 * and scale tweens.
 */
using UnityEngine;

namespace Runner.UI
{
    public class SaveUpController : ViewControllerBase
    {
        private SaveUpView popUpView;

        public SaveUpController(UIRoot uiRoot)
        {
            m_uiRoot = uiRoot;
            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.SavePopUp);
            popUpView = viewObject.GetComponent<SaveUpView>();
        }

        public void Close()
        {
            // The one-shot finished callback is cleared as it runs, so only this close pops the
            // controller.
            popUpView.tw_scale.AddOnFinished(() =>
            {
                popUpView.tw_scale.onFinished.Clear();
                viewWillBackAction();
            });

            popUpView.tw_alpha.PlayReverse();
            popUpView.tw_scale.PlayReverse();
        }

        public override void viewWillBackAction()
        {
            navigationController.popViewController();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();
            // Attached here and removed in viewWillDisAppear, so repeated appearances don't stack
            // handlers.
            UIEventListener.Get(popUpView.btnYes.gameObject).onClick += onBtnYesClick;
            UIEventListener.Get(popUpView.btnNo.gameObject).onClick += onBtnNoClick;
        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            UIEventListener.Get(popUpView.btnYes.gameObject).onClick -= onBtnYesClick;
            UIEventListener.Get(popUpView.btnNo.gameObject).onClick -= onBtnNoClick;
        }

        private void onBtnYesClick(GameObject sender)
        {
            GUIManager.sharedInstance.ShowLoadingScreen();
            DbHelper.SaveNow("notSynchronized", 2, DbHelper.Tables.GameSetting);
            UpdateManager.sharedInstance.SetThisApplicationIDLikeMain();
            DbHelper.GetGameAndPlayerSettings("notSynchronized", DbHelper.Tables.GameSetting);
            navigationController.popViewController();
        }

        private void onBtnNoClick(GameObject sender)
        {
            // Achievements are saved only when FB holds a non-empty access token and an
            // UpdateManager instance exists; Close runs either way.
            if (!string.IsNullOrEmpty(FB.AccessToken) && UpdateManager.sharedInstance != null)
            {
                UpdateManager.sharedInstance.SavePlayerAchievement();
            }
            
            Close();
        }
    }
}
