/*
 * Controls the Magic Box offer, which opens the box either after a rewarded video or by paying its
 * price. The constructor adds a scale-tween callback that calls
 * GameInputManager.TurnOffTouch(false). viewWillAppear reads the box price from the pre-start
 * bonus settings, shows it in coins or wrenches, and wires the video button only when an ad is
 * available. Paying or finishing a video pops this pop-up and pushes a MagicBoxViewController.
 * When funds are short, the not-enough-money dialog's callbacks are routed here, and a successful
 * fast purchase comes back through PropertyChanged.
 */
using Runner.Music;
using UnityEngine;

namespace Runner.UI
{
    public class MagicBoxPopUpController : ViewControllerBase
    {
        MagicBoxPopUpView magicBoxPopUpView;
        WhatUserWant BoxWish;

        public MagicBoxPopUpController(UIRoot uiRoot)
        {
            m_uiRoot = uiRoot;
			viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.MagicBoxPopUp);
			magicBoxPopUpView = viewObject.GetComponent<MagicBoxPopUpView>();
			// Not removed here; it stays on the tween until Close's callback clears the finish
			// list.
			magicBoxPopUpView.tw_scale.AddOnFinished (() => {
					GameInputManager.TurnOffTouch(false);
				});
        }

        public void Close()
        {
            magicBoxPopUpView.tw_scale.AddOnFinished(() =>
            {
                magicBoxPopUpView.tw_scale.onFinished.Clear();
                viewWillBackAction();
            });
            magicBoxPopUpView.tw_alpha.PlayReverse();
            magicBoxPopUpView.tw_scale.PlayReverse();
            magicBoxPopUpView.tw_bg_alpha.PlayReverse();
        }

        public override void viewWillBackAction()
        {
            // Set on every way out, including after a purchase or a video, before the pop.
            QueueManager.IngoreUpdateAfterClosePopUp = true;
            navigationController.popViewController();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();
            UIEventListener.Get(magicBoxPopUpView.btnCoins.gameObject).onClick += onBtnCoinsClick;

            // With no ad, the video button is disabled, its collider is turned off and its content
            // is hidden, so it cannot be clicked.
            if (AdsManager.AdAvailable(Network.Place.MagicBox))
            {
                UIEventListener.Get(magicBoxPopUpView.btnVideo.gameObject).onClick += onBtnVideoClick;
            }
            else
            {
                magicBoxPopUpView.btnVideo.state = UIButtonColor.State.Disabled;
                magicBoxPopUpView.btnVideo.collider.enabled = false;
                magicBoxPopUpView.VideoBtnContent.SetActive(false);
            }
            UIEventListener.Get(magicBoxPopUpView.btnClose.gameObject).onClick += onBtnCloseClick;
			var boxBonus = Settings.settings.coinsPurchaseSettings.PreStartBonuses.Find(x => x.Name == Bonus.TypeOfBonus.MagicBox.ToString());
			
			// Coins win when nonzero; 0 coins and 2 keys gives a 2-wrench price with the wrench
			// icon. The coin branch leaves Type at its default, which Buy treats as coins because
			// it only tests for WRENCHES.
			if (boxBonus.CostInCoins != 0)
			{
				BoxWish = new WhatUserWant{ Count = boxBonus.CostInCoins };
				magicBoxPopUpView.CoinsLabel.text = BoxWish.Count.ToString();
				magicBoxPopUpView.CoinsSprite.gameObject.SetActive(true);
				magicBoxPopUpView.WrenchSprite.gameObject.SetActive(false);
			}
			else
			{
				BoxWish = new WhatUserWant{ Count = boxBonus.CostInKeys, Type = Bonus.TypeOfCurrency.WRENCHES };
				magicBoxPopUpView.CoinsLabel.text = BoxWish.Count.ToString();
				magicBoxPopUpView.CoinsSprite.gameObject.SetActive(false);
				magicBoxPopUpView.WrenchSprite.gameObject.SetActive(true);
			}
        }
        
        /// <summary>
        /// Success callback of the video ad: touch comes back, then the pop-up is replaced by the
        /// box view.
        /// </summary>
        void GetBox()
        {
            GameInputManager.SetTouchEnabledState(true);
            viewWillBackAction();
            navigationController.pushViewController(new MagicBoxViewController(m_uiRoot, null));
        }

		/// <summary>
		/// Failure callback of the video ad: only touch is restored, and the pop-up stays open.
		/// </summary>
		void NotGetBox()
		{
			GameInputManager.SetTouchEnabledState(true);
		}
        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            UIEventListener.Get(magicBoxPopUpView.btnCoins.gameObject).onClick -= onBtnCoinsClick;
            // Removing a handler that was never added, as happens when no ad was available, has no
            // effect on the delegate.
            UIEventListener.Get(magicBoxPopUpView.btnVideo.gameObject).onClick -= onBtnVideoClick;
            UIEventListener.Get(magicBoxPopUpView.btnClose.gameObject).onClick -= onBtnCloseClick;

        }

        void onBtnCloseClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            Close();
        }
        
        void onBtnVideoClick(GameObject sender)
        {
            // Checks again, because availability can change after the pop-up appeared.
            if (AdsManager.AdAvailable(Network.Place.MagicBox))
            {
                // Touch stays off while the ad plays, until GetBox or NotGetBox turns it back on.
                GameInputManager.SetTouchEnabledState(false);
                AdsManager.ShowVideoAd(GetBox,NotGetBox, Network.Place.MagicBox);
            }
        }

        void onBtnCoinsClick(GameObject sender)
        {

			// Short of funds: the dialog's callbacks are replaced with this controller's handlers,
			// and nothing is spent.
			if (!DataManager.playerState.CanDecrease(BoxWish))
            {
                NotEnoughMoneyCotroller.OnButtonYesClick = onButtonMoneyYesClick;
                NotEnoughMoneyCotroller.OnButtonNoClick = onButtonMoneyNoClick;

                return;
            }
            Buy();
        }

        /// <summary>
        /// Spends the price in the currency chosen in viewWillAppear, then pops this pop-up and
        /// pushes the box view on the same UIRoot.
        /// </summary>
        private void Buy()
        {
			if (BoxWish.Type == Bonus.TypeOfCurrency.WRENCHES)
			{
				DataManager.playerState.DecreaseKeyCountInShop(BoxWish.Count);
			}
			else
			{
				DataManager.playerState.DecreaseCoinCountInShop(BoxWish.Count);
			}
            viewWillBackAction();
            navigationController.pushViewController(new MagicBoxViewController(m_uiRoot, null));
        }

        void PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // "True" in PropertyName marks a successful fast purchase. The handler unsubscribes on
            // any answer, so it fires at most once per purchase.
            if (e.PropertyName == "True")
            {
                Buy();
            }

            InAppPurchase.PurchaseManager.PropertyChanged -= PropertyChanged;
        }

        /// <summary>
        /// Accepting starts a fast purchase of the box price and waits for
        /// PurchaseManager.PropertyChanged.
        /// </summary>
        void onButtonMoneyYesClick()
        {
            NotEnoughMoneyCotroller.OnButtonYesClick -= onButtonMoneyYesClick;
            NotEnoughMoneyCotroller.OnButtonNoClick -= onButtonMoneyNoClick;

            InAppPurchase.PurchaseManager.PropertyChanged += PropertyChanged;

            InAppPurchase.PurchaseManager.FastPurchase(BoxWish, InAppPurchase.PurchaseMethod.SEMIBUY);
            NotEnoughMoneyCotroller.ControllerInstance.Close();
        }

        /// <summary>
        /// Declining only closes the dialog; the Magic Box pop-up stays open.
        /// </summary>
        void onButtonMoneyNoClick()
        {
            NotEnoughMoneyCotroller.OnButtonNoClick -= onButtonMoneyNoClick;
            NotEnoughMoneyCotroller.OnButtonYesClick -= onButtonMoneyYesClick;

            NotEnoughMoneyCotroller.ControllerInstance.Close();
        }
    }
}
