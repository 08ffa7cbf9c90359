/*
 * Runs the character shop screen. The constructor spawns the Characters prefab, starts the
 * carousel on the current player skin, sets the slide and camera tweens, and subscribes Close to
 * native back. Appearing and disappearing switch the player camera, the view and the home and box
 * button handlers on and off as a pair. The box button opens a magic box popup. Close slides the
 * panel out and pops the controller when the tween finishes.
 */
using UnityEngine;
using System.Security.Policy;
using Runner.PersonController;
using static Stats;
using Runner.UI;
using Runner.Missions;
using Runner.Music;

namespace Runner.UI {
		public class CharactersViewController : ViewControllerBase {

				private CharactersView сharactersView;
				private TweenPosition[] move;

				public CharactersViewController ( UIRoot uiRoot ) {
						m_uiRoot = uiRoot;
						viewObject = NGUITools.AddChild ( m_uiRoot.gameObject, GUIManager.sharedInstance.Characters );
						сharactersView = viewObject.GetComponent<CharactersView>();
						сharactersView.scrollViewPlayer.InitScroll ( сharactersView, DataManager.playerState.CurrentPlayerSkin );
						// The first TweenPosition slides the panel in and the second slides it
						// out. Both use one screen width on x as their off-screen point.
						move = сharactersView.tweenSprite.GetComponents<TweenPosition>();
						move[0].from = new Vector3 ( ShopMainController.width, -124, 0 );
						move[1].to = new Vector3 ( ShopMainController.width, -124, 0 );
						// The carousel is enabled only after the slide-in ends, so it cannot be
						// dragged mid-animation.
						move[0].AddOnFinished (
								delegate {
										сharactersView.Scroll.enabled = true;
								}
						);
						сharactersView.CharacterCameraMove.from = new Vector3 ( -1 * ShopMainController.width, 300, -2000 );
						GUIManager.nativeBack += Close;
				}



				public override void viewWillBackAction () {
						navigationController.popViewController();
				}

				public override void viewWillAppear () {
						base.viewWillAppear ();
						сharactersView.playerCamera.enabled = true;
						сharactersView.EnableView();
						UIEventListener.Get ( сharactersView.btnHome.gameObject ).onClick += onBtnHomeClick;
						UIEventListener.Get ( сharactersView.btnBox.gameObject ).onClick += onBtnBoxClick;
						сharactersView.UpdateTextFields();

				}

				public override void viewWillDisAppear () {
						base.viewWillDisAppear ();
						сharactersView.playerCamera.enabled = false;
						сharactersView.DisableView();
						UIEventListener.Get ( сharactersView.btnHome.gameObject ).onClick -= onBtnHomeClick;
						UIEventListener.Get ( сharactersView.btnBox.gameObject ).onClick -= onBtnBoxClick;

				}

				/// <summary>
				/// Forwards to CharactersView.Buy, which needs the view's FormPurchase to have run
				/// for the same carousel index.
				/// </summary>
				public void Buy () {
						сharactersView.Buy();
				}

				void onBtnBoxClick ( GameObject sender ) {
						Music.SoundsManager.PlaySoundButtonClick();
						navigationController.pushViewControllerPopup ( new MagicBoxPopUpController( m_uiRoot) );
				}

				void onBtnHomeClick ( GameObject sender ) {
						Close ( );
				}

				private void Close () {
						// Removing the handler first keeps a repeated native back press from
						// closing twice.
						GUIManager.nativeBack -= Close;
						Music.SoundsManager.PlaySoundButtonClick();
						// The pop and turning touch back on both wait for the slide-out. Touch
						// stays disabled until then.
						move[1].AddOnFinished (
								delegate {
										navigationController.popViewController ();
										ShopMainController._darkness.SetActive ( true );
										GameInputManager.SetTouchEnabledState ( true );
								}
						);
						GameInputManager.SetTouchEnabledState ( false );
						сharactersView.darkness.SetActive ( false );
						сharactersView.Scroll.enabled = false;
						// The camera moves from 0 to minus one screen width, which reverses the
						// entry offset set in the constructor.
						сharactersView.CharacterCameraMove.from = new Vector3 ( 0, 300, -2000 );
						сharactersView.CharacterCameraMove.to = new Vector3 ( -1 * ShopMainController.width, 300, -2000 );
						сharactersView.CharacterCameraMove.ResetToBeginning();
						сharactersView.CharacterCameraMove.PlayForward();
						ShopMainController._darkness.SetActive ( true );
						move[1].PlayForward();
						ShopMainController._move[0].ResetToBeginning();
						ShopMainController._move[0].PlayForward();
				}
		}

}
