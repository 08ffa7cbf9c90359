/*
 * Shows the update-info popup with a single close button, and creating the controller sets the
 * player state's ShowUpdateInfoPopUp to true. Closing plays the background fade, fade and scale
 * tweens backwards and pops the controller when the scale tween finishes.
 */
using Runner.Music;
using UnityEngine;

namespace Runner.UI
{
    public class UpdateInfoPopUpController : ViewControllerBase
    {
        private UpdateInfoPopUpView updateInfoPopUpView;
        public UpdateInfoPopUpController(UIRoot uiRoot)
        {
            m_uiRoot = uiRoot;
            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.UpdateInfoPopUp);
            updateInfoPopUpView = viewObject.GetComponent<UpdateInfoPopUpView>();
            DataManager.playerState.ShowUpdateInfoPopUp = true;
        }

        public override void viewWillBackAction()
        {
            navigationController.popViewController();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();
            UIEventListener.Get(updateInfoPopUpView.btnClose.gameObject).onClick += onBtnClose;
        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            // Raised on every disappearance, before the close handler is removed.
            QueueManager.IngoreUpdateAfterClosePopUp = true;
            UIEventListener.Get(updateInfoPopUpView.btnClose.gameObject).onClick -= onBtnClose;
        }

        private void onBtnClose(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            Close();
        }

        public void Close()
        {
            // The callback clears onFinished as it runs, so it fires for this close only.
            updateInfoPopUpView.scale.AddOnFinished(() =>
            {
                updateInfoPopUpView.scale.onFinished.Clear();
                viewWillBackAction();
            });

            updateInfoPopUpView.alpha_bg.PlayReverse();
            updateInfoPopUpView.alpha.PlayReverse();
            updateInfoPopUpView.scale.PlayReverse();
        }
    }
}
