/*
 * Shows a message pop-up from the shared pop-up prefab and, after a click sound, pops itself off
 * the navigation stack when its yes button is clicked. The click handler exists only between
 * viewWillAppear and viewWillDisAppear.
 */
using Runner.Music;
using Runner.UI;
using UnityEngine;

public class NotEnoughCoinsController : ViewControllerBase
{
    NotEnoughCoinsView popUpView;

    public NotEnoughCoinsController(UIRoot uiRoot, string message) 
    {
        m_uiRoot = uiRoot;
        viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.PopUpPrefab);
        // GetComponent returns null if the prefab has no NotEnoughCoinsView, and the next line
        // would then throw.
        popUpView = viewObject.GetComponent<NotEnoughCoinsView>();
        popUpView.labelMessage.text = message;
    }

    public override void viewWillBackAction()
    {
        navigationController.popViewController();
    }

    public override void viewWillAppear()
    {
        base.viewWillAppear();
        UIEventListener.Get(popUpView.btnYes.gameObject).onClick += onBtnOkClick;
    }

    public override void viewWillDisAppear()
    {
        base.viewWillDisAppear();
		UIEventListener.Get(popUpView.btnYes.gameObject).onClick -= onBtnOkClick;
    }

    void onBtnOkClick(GameObject sender)
    {
        SoundsManager.PlaySoundButtonClick();
        viewWillBackAction();
    }
}
