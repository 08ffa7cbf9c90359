/*
 * Drives the boosters shop. The constructor spawns the Boosters prefab, gathers every
 * BoosterItemBase under its grid, and subscribes Close to native back. Each time the screen
 * appears, every item's buy button is bound to OnBuyItem and its price is refreshed. OnBuyItem
 * stores the clicked item in LastPurchase and its cost in BoostWish. Buy relies on both: it
 * applies the item, opens the magic box screen for that bonus type, and deducts the currency.
 * Close animates the panel out and pops the controller when the tween ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security.Policy;
using System.Linq;
using Runner.PersonController;
using static Stats;
using Runner.UI;
using Runner.Missions;
using Runner.Music;
using Runner.InAppPurchase;

namespace Runner.UI {
		public class BoostersViewController : ViewControllerBase {

				private BoostersView boostersView;
				private List<BoosterItemBase> listBoosts;
				private BoosterItemBase LastPurchase;
				private WhatUserWant BoostWish;
				private TweenPosition[] move;

				public BoostersViewController ( UIRoot uiRoot ) {
						m_uiRoot = uiRoot;
						viewObject = NGUITools.AddChild ( m_uiRoot.gameObject, GUIManager.sharedInstance.Boosters );
						boostersView = viewObject.GetComponent<BoostersView>();
						move = boostersView.tweenSprite.GetComponents<TweenPosition>();
						move[0].from = new Vector3 ( ShopMainController.width, -124, 0 );
						// Touch is given back only after the slide-in finishes.
						move[0].AddOnFinished (
								delegate {
										GameInputManager.TurnOffTouch ( false );
								} );
						move[1].to = new Vector3 ( ShopMainController.width, -124, 0 );

						listBoosts = new List<BoosterItemBase>();
						listBoosts.AddRange ( boostersView.grid.GetComponentsInChildren<BoosterItemBase>() );

						GUIManager.nativeBack += Close;
				}


				public override void viewWillBackAction () {
						navigationController.popViewController();
				}

				public override void viewWillAppear () {
						base.viewWillAppear();
						UpdateTextFields();
						UIEventListener.Get ( boostersView.btnHome.gameObject ).onClick += onBtnHomeClick;
						for ( int i = 0; i < listBoosts.Count; i++ ) {
								// Plain assignment, not +=, means repeated appearances never stack
								// handlers. viewWillDisAppear clears them by setting null.
								UIEventListener.Get ( listBoosts[i].btnBuy.gameObject ).onClick = OnBuyItem;
								listBoosts[i].SetPrice();
						}


				}

				public override void viewWillDisAppear () {
						base.viewWillDisAppear();
						UIEventListener.Get ( boostersView.btnHome.gameObject ).onClick -= onBtnHomeClick;
						for ( int i = 0; i < listBoosts.Count; i++ ) {
								UIEventListener.Get ( listBoosts[i].btnBuy.gameObject ).onClick = null;
						}
				}

				private void UpdateTextFields () {
						boostersView.labelCoins.text = DataManager.playerState.CoinCountTotal.ToString();
						boostersView.labelWrenches.text = DataManager.playerState.KeyCount.ToString();
				}

				private void OnBuyItem ( GameObject sender ) {
						Music.SoundsManager.PlaySoundButtonClick();
						// The BoosterItemBase is read from the clicked button's parent, so each
						// buy button must sit directly under its item.
						LastPurchase = sender.transform.parent.GetComponent<BoosterItemBase>();
						PurchaseManager.lastPurchase.itemType = PurchaseItemType.BOOST;
						PurchaseManager.actualItemController = this;
						// Settings are matched by name to the text of the bonus type, so a
						// MagicBox bonus needs a PreStartBonus named MagicBox.
						PreStartBonus preStartBonus = Settings.settings.coinsPurchaseSettings.PreStartBonuses.Find ( x => x.Name == LastPurchase.bonus.BonusType.ToString() );
						// A nonzero key cost wins, so CostInKeys 3 gives a wish of 3 wrenches.
						// With CostInKeys 0 and CostInCoins 500, Count is 500 and Type is not set
						// here. Buy deducts keys only when Type is WRENCHES.
						if ( preStartBonus.CostInKeys != 0 ) {
								BoostWish = new WhatUserWant { Count = preStartBonus.CostInKeys, Type = Bonus.TypeOfCurrency.WRENCHES };
						} else {
								BoostWish = new WhatUserWant { Count = preStartBonus.CostInCoins };
						}

						// When the player cannot afford the item, nothing happens, including the
						// statistic event.
						bool compatible = DataManager.playerState.CanDecrease ( BoostWish );
						if ( compatible ) {
								Buy ( );
								Statistics.CustomEventWithParametrs ( Stats.Events.Buy_Booster, new Dictionary<string, string> ( ) { { "Type", preStartBonus.Name } } );
						}

				}

				public void OpenMagicBox () {
						navigationController.pushViewController ( new MagicBoxViewController( m_uiRoot, null ) );
				}

				/// <summary>
				/// Must follow OnBuyItem, which sets LastPurchase and BoostWish. The item is
				/// granted before the currency is deducted and the labels are refreshed.
				/// </summary>
				public void Buy () {
						Music.SoundsManager.PlaySoundGetSomething();
						LastPurchase.BuyItem();
						if ( LastPurchase.bonus.BonusType == Bonus.TypeOfBonus.MagicBox ) {
								OpenMagicBox();
						}
						if ( BoostWish.Type == Bonus.TypeOfCurrency.WRENCHES ) {
								DataManager.playerState.DecreaseKeyCountInShop ( BoostWish.Count );
						} else {
								DataManager.playerState.DecreaseCoinCountInShop ( BoostWish.Count );
						}
						UpdateTextFields();
				}

				/// <summary>
				/// Adds one item and refreshes the labels without changing the player's coins or
				/// keys.
				/// </summary>
				public void BoostPurchaseResult ( string id, string result ) {

						Music.SoundsManager.PlaySoundGetSomething();
						LastPurchase.BuyItem();
						UpdateTextFields();

				}

				void onBtnHomeClick ( GameObject sender ) {
						Close();
				}

				private void Close () {
						Music.SoundsManager.PlaySoundButtonClick();
						GUIManager.nativeBack -= Close;
						move[1].AddOnFinished (
								delegate {
										navigationController.popViewController ();
										// ShopMainController statics are checked for null because
										// this screen can run without the main shop's darkness and
										// tweens.
										if ( ShopMainController._darkness != null ) {
												ShopMainController._darkness.SetActive ( true );
										}
										GameInputManager.SetTouchEnabledState ( true );
								}
						);
						GameInputManager.SetTouchEnabledState ( false );
						if ( ShopMainController._darkness != null ) {
								ShopMainController._darkness.SetActive ( true );
						}
						move[1].PlayForward();
						// Both alpha tweens play in reverse, so the panel and its background fade
						// out while sliding away.
						boostersView.alpha.PlayReverse();
						boostersView.tw_alpha_bg.PlayReverse();
						if ( ShopMainController._move != null ) {
								ShopMainController._move[0].ResetToBeginning();
								ShopMainController._move[0].PlayForward();
						}
				}
		}
}
