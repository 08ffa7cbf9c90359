/*
 * Runs the character shop page, which sits on a carousel of player skins. EnableView hooks the
 * carousel's element-change event and the buy button, then calls onPlayerChange. onPlayerChange
 * shows exactly one of four button states: selected, select, collection-locked or buy. A click on
 * the buy button either selects a skin the player owns or prices the skin with FormPurchase and,
 * if affordable, buys it. Buy unlocks and selects the skin, deducts currency, and raises
 * statistics and mission events. PurchaseManager is pointed at this view before a purchase starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Security.Policy;
using Runner.PersonController;
using static Stats;
using Runner.UI;
using Runner.Missions;
using Runner.InAppPurchase;


namespace Runner.UI {
		public class CharactersView :MonoBehaviour {
				public UIButtonColor btnHome;

				public UIButtonColor btnUpCoins;
				public UILabel labelCoins;
				public UIButtonColor btnUpWrenches;
				public UILabel labelWrenches;

				public UIScrollViewCalvevel scrollViewPlayer;
				public Camera playerCamera;
				public GameObject saleInShop;
				public UIButton btnBox;
				public UIButtonColor btnBuyPlayer;
				public GameObject btnBuyState;
				public GameObject btnSelectState;
				public GameObject btnSelectedState;
				public GameObject btnCollectedState;
				public UISprite CollcectedItemIcon;
				/// <summary>
				/// Filled by FormPurchase and read by Buy, so Buy needs a FormPurchase call for the
				/// same carousel index first.
				/// </summary>
				public WhatUserWant PlayerWish;
				public UnityEngine.GameObject BlinkSprite;
				/// <summary>
				/// Zero doubles as "not yet recorded". If the carousel starts on index 0, the first
				/// move, say to 2, records 2 instead of hiding the blink.
				/// </summary>
				private int InitPlayerIndex;

				public TweenPosition CharacterCameraMove;
				public UnityEngine.GameObject darkness;
				public UICarosel Scroll;
				public GameObject tweenSprite;


				void Awake () {
						tweenSprite.GetComponents<TweenPosition>()[0].ResetToBeginning();
						tweenSprite.GetComponents<TweenPosition>()[0].PlayForward();
				}

				public void EnableView () {
						// The blink marks a character just opened by the magic box. Clearing
						// NewOpenCharacter right away means it is shown only once.
						if ( BonusManager.shared.magicBox.NewOpenCharacter != null ) {
								BlinkSprite.SetActive ( true );
						}
						BonusManager.shared.magicBox.NewOpenCharacter = null;
						scrollViewPlayer.EnableScroll();
						UpdateTextFields();

						scrollViewPlayer.onElementChange += onPlayerChange;

						UIEventListener.Get ( btnBuyPlayer.gameObject ).onClick += onBtnBuyPlayer;
						// Called directly so the button state matches the starting element before
						// any scroll event.
						onPlayerChange();
						scrollViewPlayer.UpdateCurrentPlayerCurrency();
				}

				public void DisableView () {
						scrollViewPlayer.DisableScroll();

						scrollViewPlayer.onElementChange -= onPlayerChange;

						UIEventListener.Get ( btnBuyPlayer.gameObject ).onClick -= onBtnBuyPlayer;
				}

				public void FormPurchase () {
						PlayerWish = new WhatUserWant ( );
						Player player = Settings.settings.coinsPurchaseSettings.Players.Find ( x => x.Name == scrollViewPlayer.GetCurrentElementName() );
						// The sale price applies only to the sale item and only until it has been
						// bought, and it is always in coins. For example, CostInCoins 1000 with
						// DiscountPercentage "25" gives 1000 × 0.75 = 750. The int cast truncates
						// any fraction.
						if ( player.Name == Settings.activeSale.Sale.ItemName && !Settings.activeSale.SaleItemWasBought() ) {
								PlayerWish.Count = ( int ) ( Settings.settings.coinsPurchaseSettings.Players.FirstOrDefault ( x => x.Name == player.Name ).CostInCoins * ( 1 - float.Parse ( Settings.activeSale.Sale.DiscountPercentage ) / 100f ) );
								PlayerWish.Type = Bonus.TypeOfCurrency.COINS;
								saleInShop.SetActive(true);
						} else {
								saleInShop.SetActive (false);
								// Outside a sale, a key cost is preferred, then a coin cost. Only
								// when both are zero is the player priced as a collection unlock.
								if ( player.CostInKeys != 0 ) {
										PlayerWish.Count = player.CostInKeys;
										PlayerWish.Type = Bonus.TypeOfCurrency.WRENCHES;
								} else if ( player.CostInCoins != 0 ) {
										PlayerWish.Count = player.CostInCoins;
										PlayerWish.Type = Bonus.TypeOfCurrency.COINS;
								} else {
										PlayerWish.Type = Bonus.TypeOfCurrency.COLLECT;
										//NOTE Unlocking by collections:
										PlayerWish.Count = player.CostInCollection;
								}
						}
				}

				void onBtnBuyPlayer ( GameObject sender ) {
						Music.SoundsManager.PlaySoundButtonClick();
						BlinkSprite.SetActive ( false );
						// Clicking the already selected skin does nothing.
						if ( DataManager.playerState.CurrentPlayerSkin != scrollViewPlayer.currentObjectIndex ) {
								if ( DataManager.playerState.CheckPlayerSkinAvailable ( scrollViewPlayer.currentObjectIndex ) ) {
										DataManager.playerState.CurrentPlayerSkin = scrollViewPlayer.currentObjectIndex;
										onPlayerChange();

										string playerName = scrollViewPlayer.GetCurrentElementName();
										Statistics.CustomEventWithParametrs ( Stats.Events.PlayerSelect, new Dictionary<string, string> ( ) { { "Name", playerName } } );
								} else {
										// PurchaseManager is pointed at this view and index before
										// pricing, whether or not the purchase goes ahead.
										PurchaseManager.lastPurchase.Index = scrollViewPlayer.currentObjectIndex;
										PurchaseManager.lastPurchase.itemType = PurchaseItemType.PLAYER;
										PurchaseManager.actualItemController = this;
										FormPurchase();
										if ( DataManager.playerState.CanDecrease ( PlayerWish ) ) {
												Buy();
												string playerName = scrollViewPlayer.GetCurrentElementName();
												Statistics.CustomEventWithParametrs ( Stats.Events.Buy_Player, new Dictionary<string, string> ( ) { { "Player name", playerName } } );
										}
								}
						}
				}

				public void Buy () {
						Music.SoundsManager.PlaySoundGetSomething();
						// The skin is marked owned and selected before the currency is taken. Any
						// Type other than WRENCHES is paid in coins.
						DataManager.playerState.SetPlayerSkinAvailable ( scrollViewPlayer.currentObjectIndex, true );
						DataManager.playerState.CurrentPlayerSkin = scrollViewPlayer.currentObjectIndex;

						if ( PlayerWish.Type == Bonus.TypeOfCurrency.WRENCHES ) {
								DataManager.playerState.DecreaseKeyCountInShop ( PlayerWish.Count );
						} else {
								DataManager.playerState.DecreaseCoinCountInShop ( PlayerWish.Count );
						}
						// One less than the skin count: with 6 skins the event fires once the
						// bought count reaches 5.
						int maxAvailablePlayerSkins = PlayerModelController.GetPlayerSkinCount() - 1;
						int currentlyOpenedPlayerSkins = DataManager.playerState.GetCountBuyedPlayerSkin();
						if ( maxAvailablePlayerSkins == currentlyOpenedPlayerSkins ) {
								Statistics.CustomEvent ( Events.AllPlayersAreOpened );
						}
						Missions.MissionManager.CallEvent ( MissionManager.EventBuyNPlayerSkin );
						Player player = Settings.settings.coinsPurchaseSettings.Players.Find ( x => x.Name == scrollViewPlayer.GetCurrentElementName() );
						// Once the sale item is bought, the sale badge is hidden.
						if ( player.Name == Settings.activeSale.Sale.ItemName && Settings.activeSale.SaleItemWasBought() ) {
								saleInShop.SetActive(false);
						}
						UpdateTextFields();
						onPlayerChange();
				}


				void onPlayerChange () {
						if ( InitPlayerIndex == 0 ) {
								InitPlayerIndex = scrollViewPlayer.currentObjectIndex;
						} else if ( InitPlayerIndex != scrollViewPlayer.currentObjectIndex ) {
								BlinkSprite.SetActive ( false );
						}
						int index = scrollViewPlayer.currentObjectIndex;
						// The collider is turned back on here each time because the
						// collection-locked branch below disables it.
						btnBuyPlayer.GetComponent<BoxCollider>().enabled = true;
						// The checks run in order of priority: the current skin shows "selected",
						// any other owned skin shows "select", and otherwise the price decides.
						if ( DataManager.playerState.CurrentPlayerSkin == index ) {
								btnBuyState.SetActive ( false );
								btnSelectState.SetActive ( false );
								btnSelectedState.SetActive ( true );
								btnCollectedState.SetActive ( false );
						} else if ( DataManager.playerState.CheckPlayerSkinAvailable ( index ) ) {
								btnBuyState.SetActive ( false );
								btnSelectState.SetActive ( true );
								btnSelectedState.SetActive ( false );
								btnCollectedState.SetActive ( false );
						} else {
								int collectionCount = Settings.settings.coinsPurchaseSettings.Players.Find ( x => x.Name == scrollViewPlayer.GetCurrentElementName() ).CostInCollection;
								// Players with a collection cost show their SpecialIcon and cannot
								// be clicked. The rest show the buy state.
								if ( collectionCount != 0 ) {
										CollcectedItemIcon.spriteName = scrollViewPlayer.GetCurrentScrollElement().SpecialIcon;
										CollcectedItemIcon.MakePixelPerfect();
										btnBuyPlayer.GetComponent<BoxCollider>().enabled = false;
										btnBuyState.SetActive ( false );
										btnSelectState.SetActive ( false );
										btnSelectedState.SetActive ( false );
										btnCollectedState.SetActive ( true );
								} else {
										btnBuyState.SetActive ( true );
										btnSelectState.SetActive ( false );
										btnSelectedState.SetActive ( false );
										btnCollectedState.SetActive ( false );
								}
						}
				}

				public void UpdateTextFields () {
						labelCoins.text = DataManager.playerState.CoinCountTotal.ToString();
						labelWrenches.text = DataManager.playerState.KeyCount.ToString();
				}
		}
}
