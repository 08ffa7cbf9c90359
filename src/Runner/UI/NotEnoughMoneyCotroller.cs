/*
 * Shows a confirmation popup built from the NotEnoughMoneyView prefab, optionally with custom
 * warning text, and reports the yes or no choice through static delegates. Button handlers are
 * attached in viewWillAppear and removed in viewWillDisAppear. A click does not close the popup;
 * closing is left to Close, which plays the three tweens in reverse and pops the view when the
 * scale tween finishes.
 */
using UnityEngine;
using Runner.Music;
using Runner.Missions;

namespace Runner.UI
{
	public class NotEnoughMoneyCotroller : ViewControllerBase
	{
		#region Variables
		public delegate void NotEnoughMoneyDelegate();
		
		/// <summary>
		/// Static, so subscribers stay attached across instances; each is invoked only when
		/// non-null.
		/// </summary>
		public static NotEnoughMoneyDelegate OnButtonYesClick;
		public static NotEnoughMoneyDelegate OnButtonNoClick;
		
		/// <summary>
		/// Points at the most recently constructed instance.
		/// </summary>
		public static NotEnoughMoneyCotroller ControllerInstance;
		
		private NotEnoughMoneyView moneyView;
		#endregion
		
		#region Constructor
		public NotEnoughMoneyCotroller (UIRoot uiRoot)
		{			
			m_uiRoot = uiRoot;
			viewObject = NGUITools.AddChild (m_uiRoot.gameObject, GUIManager.sharedInstance.NotEnoughMoneyPrefab);
			
			moneyView = viewObject.GetComponent<NotEnoughMoneyView> ();

			ControllerInstance = this;
		}

		public NotEnoughMoneyCotroller (UIRoot uiRoot, string Label)
		{			
			m_uiRoot = uiRoot;
			viewObject = NGUITools.AddChild (m_uiRoot.gameObject, GUIManager.sharedInstance.NotEnoughMoneyPrefab);

			moneyView = viewObject.GetComponent<NotEnoughMoneyView> ();

			moneyView.Warning.text = Label;

			ControllerInstance = this;
		}
		#endregion

		public void Close ()
		{
			// add on animation finish method
			moneyView.tw_scale.AddOnFinished(()=>{
				// The callbacks are cleared inside the callback, so a later play of the scale
				// tween does not pop the view again.
				moneyView.tw_scale.onFinished.Clear();
				
				// return view controller
				NavigationController.popView();
			});
			
			// play animation
			moneyView.tw_alpha_bg.PlayReverse ();
			moneyView.tw_alpha.PlayReverse ();
			moneyView.tw_scale.PlayReverse ();
		}

		public override void viewWillAppear ()
		{
			base.viewWillAppear ();
			
			// set action for button event
			UIEventListener.Get (moneyView.btnYes.gameObject).onClick += onYesBtnClick;
			UIEventListener.Get (moneyView.btnNo.gameObject).onClick += onNoBtnClick;
		}

		public override void viewWillDisAppear ()
		{
			base.viewWillDisAppear ();

			UIEventListener.Get (moneyView.btnYes.gameObject).onClick -= onYesBtnClick;
			UIEventListener.Get (moneyView.btnNo.gameObject).onClick -= onNoBtnClick;
		}

		#region Actions
		public void onYesBtnClick (GameObject sender)
		{
			SoundsManager.PlaySoundButtonClick ();
			if (OnButtonYesClick != null)
				OnButtonYesClick ();
		}
		
		public void onNoBtnClick(GameObject sender)
		{
			SoundsManager.PlaySoundButtonClick ();
			if (OnButtonNoClick != null)
				OnButtonNoClick ();
		}
		#endregion
	}
}
