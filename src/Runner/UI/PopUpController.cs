/*
 * Shows a one-button message pop-up with the text in NGUI bold and closes it on OK, after a click
 * sound. Closing clears GUIManager.activePopUp before popping the controller. The OK handler
 * exists only between viewWillAppear and viewWillDisAppear.
 */
using Runner.Music;
using UnityEngine;

namespace Runner.UI
{
    public class PopUpController : ViewControllerBase
    {
        PopUpView popUpView;

        public PopUpController(UIRoot uiRoot, string message) 
        {
            m_uiRoot = uiRoot;
            // Uses the same prefab as NotEnoughCoinsController, but reads it through PopUpView.
            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.PopUpPrefab);
            popUpView = viewObject.GetComponent<PopUpView>();
            popUpView.labelMessage.text = "[b]" + message;
        }

        public override void viewWillBackAction()
        {
            GUIManager.activePopUp = null;
            navigationController.popViewController();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();
            UIEventListener.Get(popUpView.btnOk.gameObject).onClick += onBtnOkClick;
        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            UIEventListener.Get(popUpView.btnOk.gameObject).onClick -= onBtnOkClick;
        }

        void onBtnOkClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            viewWillBackAction();
        }
    }
}
