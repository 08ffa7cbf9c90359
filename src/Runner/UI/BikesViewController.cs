/*
 * Runs the bike shop screen. The constructor spawns the Bikes prefab, prepares its scroll and
 * slide tweens, and subscribes Close to the native back event. viewWillAppear and
 * viewWillDisAppear switch the view, its camera and the home-button handler on and off as a pair.
 * Close plays the exit animations and pops the controller only once the slide-out tween ends, then
 * brings the main shop panel back in.
 */
using System.Security.Policy;
using UnityEngine;
using Runner.PersonController;
using static Stats;
using Runner.UI;
using Runner.Missions;
using Runner.Music;

namespace Runner.UI {
		public class BikesViewController : ViewControllerBase {

				private BikesView bikesView;
				private TweenPosition[] move;
				private WhatUserWant BikeWish;

				public BikesViewController ( UIRoot uiRoot ) {
						m_uiRoot = uiRoot;
						viewObject = NGUITools.AddChild ( m_uiRoot.gameObject, GUIManager.sharedInstance.Bikes );
						bikesView = viewObject.GetComponent<BikesView>();
						bikesView.scrollViewBike.InitScroll ( bikesView, DataManager.playerState.CurrentBikeSkin );
						bikesView.abilityUpgrade.Init ( bikesView.scrollViewBike );
						// The first TweenPosition is used as the slide-in and the second as the
						// slide-out. Both use x = ShopMainController.width, so the panel enters
						// from, and leaves to, one screen width away.
						move = bikesView.tweenSprite.GetComponents<TweenPosition>();
						move[0].from = new Vector3 ( ShopMainController.width, -124, 0 );
						move[1].to = new Vector3 ( ShopMainController.width, -124, 0 );

						// Scrolling stays off until the slide-in finishes, so the carousel cannot
						// be dragged while it is still moving.
						move[0].AddOnFinished (
                        delegate {
                                bikesView.Scroll.enabled = true;
                        } );
						bikesView.CharacterCameraMove.from = new Vector3 ( -1 * ShopMainController.width, 50, -1600 );
						GUIManager.nativeBack += Close;
				}

				public override void viewWillBackAction () {
						navigationController.popViewController();
				}

				public override void viewWillAppear () {
						base.viewWillAppear ();
						bikesView.UpdateTextFields ();
						bikesView.EnableView();
						bikesView.bikeCamera.enabled = true;
						UIEventListener.Get ( bikesView.btnHome.gameObject ).onClick += onBtnHomeClick;

				}

				public override void viewWillDisAppear () {
						base.viewWillDisAppear ();
						bikesView.DisableView();
						bikesView.bikeCamera.enabled = false;
						UIEventListener.Get ( bikesView.btnHome.gameObject ).onClick -= onBtnHomeClick;
				}


				public void Buy () {
						bikesView.Buy ();
				}

				void onBtnHomeClick ( GameObject sender ) {
						Close();
				}

				private void Close () {
						Music.SoundsManager.PlaySoundButtonClick();
						// Unsubscribing first stops a second native back press from running Close
						// again.
						GUIManager.nativeBack -= Close;
						// The pop, and turning touch back on after it is disabled below, both wait
						// for the slide-out to finish.
						move[1].AddOnFinished (
								delegate {
										navigationController.popViewController ();
										ShopMainController._darkness.SetActive ( true );
										GameInputManager.SetTouchEnabledState ( true );
								}
						);
						GameInputManager.SetTouchEnabledState ( false );
						bikesView.darkness.SetActive ( false );
						bikesView.Scroll.enabled = false;
						// The camera moves from 0 to minus one screen width, which mirrors the
						// entry tween set in the constructor.
						bikesView.CharacterCameraMove.from = new Vector3 ( 0, 50, -1600 );
						bikesView.CharacterCameraMove.to = new Vector3 ( -1 * ShopMainController.width, 50, -1600 );
						bikesView.CharacterCameraMove.ResetToBeginning();
						bikesView.CharacterCameraMove.PlayForward();
						ShopMainController._darkness.SetActive ( true );
						move[1].PlayForward();
						ShopMainController._move[0].ResetToBeginning();
						ShopMainController._move[0].PlayForward();
				}
		}
}
