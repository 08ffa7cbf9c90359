/*
 * Controls the shop hub screen: it builds the view under the UI root, slides it in and out with
 * two position tweens, and opens the coin, wrench, booster, character, bike, upgrade and deal
 * pages as popups. The tweens, the darkness object and the screen width are static, so child pages
 * such as UpgradesViewController can slide the hub back in when they close; ShopMainView clears
 * the static references when it is destroyed. Button and hardware-back handlers are attached in
 * viewWillAppear and detached in viewWillDisAppear, PlayBackAnimation or Close.
 */
using System.Linq;
using UnityEngine;
using Runner;

namespace Runner.UI
{
	public class ShopMainController : ViewControllerBase
	{
	    private ShopMainView shopMainView;
		#region Public Variables
		/// <summary>
		/// Shared with child pages, which activate it when they close; it is null once the view is
		/// destroyed.
		/// </summary>
		public static GameObject _darkness;
		/// <summary>
		/// Index 0 slides the hub in and index 1 slides it out; the order of the components on
		/// tweenSprite decides which is which.
		/// </summary>
		public static TweenPosition[] _move;
		private static float _width;
		public float height;
		public GameObject gameObject;
		#endregion

		public ShopMainController (UIRoot uiRoot)
		{
			this.m_uiRoot = uiRoot;
			this.viewObject = NGUITools.AddChild(this.m_uiRoot.gameObject, GUIManager.sharedInstance.ShopMain);
		    shopMainView = viewObject.GetComponent<ShopMainView>();
			_move = shopMainView.tweenSprite.GetComponents<TweenPosition>();
			_darkness = shopMainView.darkness;
			_width = CalculateSize();

			// Once the first slide-in finishes, its start moves to the left side so later
			// re-entries from child pages come from the left, and the callback clears itself so it
			// runs only once.
			_move[0].AddOnFinished(delegate() {
				_move[0].from = new Vector3(-1 * _width, -124f , 0);
				_move[0].onFinished.Clear();
                GameInputManager.TurnOffTouch(false);
			});

			// The first entry starts one screen width to the right, at the fixed y of -124.
			_move[0].from = new Vector3(_width, -124f , 0);
			// Opening a child page pushes the hub out to the left.
			_move[1].to = new Vector3(-1 * _width, -124f , 0);
			GUIManager.nativeBack += Close;
		}

		/// <summary>
		/// Recomputes only while the cached value is zero, so callers that run before the
		/// constructor still get a width.
		/// </summary>
		public static float width {
			get {
				if (_width == 0)
					_width = CalculateSize();
				return _width;
			}
			set {
				_width = value;
			}
		}

		/// <summary>
		/// Converts the screen width into UIRoot virtual pixels, e.g. activeHeight 640 on a
		/// 2560x1280 screen gives a ratio of 0.5 and a width of 1280. It also writes the static
		/// cache.
		/// </summary>
		private static float CalculateSize()
		{
			UIRoot _root = GUIManager.sharedInstance.uiRoot;
			float _ratio = (float)_root.activeHeight / Screen.height;
			_width = Mathf.Ceil(Screen.width * _ratio);
			return _width;
		}

		#region ViewControllerBase implementation

		public override void viewWillBackAction()
		{
            navigationController.popViewController();
		}

		public override void viewWillAppear ()
		{
			// PlayBackAnimation and Close detach Close, so it is re-attached when the hub
			// reappears, but only when no back handler is registered, so that handlers do not
			// stack.
			if (GUIManager.nativeBackIsEmty)
                GUIManager.nativeBack += Close;
			base.viewWillAppear ();
			UpdateTextFields();
			// Each += here has a matching -= in viewWillDisAppear; adding one without the other
			// would fire that handler twice on the next appearance.
			UIEventListener.Get(shopMainView.btnHome.gameObject).onClick += onBtnHomeClick;
			UIEventListener.Get(shopMainView.btnUpCoins.gameObject).onClick += onBtnCoinsClick;
			UIEventListener.Get(shopMainView.btnCoins.gameObject).onClick += onBtnCoinsClick;
			UIEventListener.Get(shopMainView.btnUpWrenches.gameObject).onClick += onBtnWrenchesClick;
			UIEventListener.Get(shopMainView.btnWrenches.gameObject).onClick += onBtnWrenchesClick;
			UIEventListener.Get(shopMainView.btnBooster.gameObject).onClick += onBtnBoostersClick;
			UIEventListener.Get(shopMainView.btnCharacters.gameObject).onClick += onBtnCharactersClick;
			UIEventListener.Get(shopMainView.btnBike.gameObject).onClick += onBtnBikeClick;
			UIEventListener.Get(shopMainView.btnUpgrades.gameObject).onClick += onBtnUpgradesClick;
			UIEventListener.Get(shopMainView.btnDeals.gameObject).onClick += onBtnDealsClick;
		}

		private void UpdateTextFields()
		{
            shopMainView.labelWrenches.enabled = true;
			shopMainView.labelWrenches.text = DataManager.playerState.KeyCount.ToString();
            shopMainView.labelCoins.enabled = true;
			shopMainView.labelCoins.text = DataManager.playerState.CoinCountTotal.ToString();
		}

		public override void viewWillDisAppear ()
		{
			base.viewWillDisAppear();
			UIEventListener.Get(shopMainView.btnHome.gameObject).onClick -= onBtnHomeClick;
			UIEventListener.Get(shopMainView.btnUpCoins.gameObject).onClick -= onBtnCoinsClick;
			UIEventListener.Get(shopMainView.btnCoins.gameObject).onClick -= onBtnCoinsClick;
			UIEventListener.Get(shopMainView.btnUpWrenches.gameObject).onClick -= onBtnWrenchesClick;
			UIEventListener.Get(shopMainView.btnWrenches.gameObject).onClick -= onBtnWrenchesClick;
			UIEventListener.Get(shopMainView.btnBooster.gameObject).onClick -= onBtnBoostersClick;
			UIEventListener.Get(shopMainView.btnCharacters.gameObject).onClick -= onBtnCharactersClick;
			UIEventListener.Get(shopMainView.btnBike.gameObject).onClick -= onBtnBikeClick;
			UIEventListener.Get (shopMainView.btnUpgrades.gameObject).onClick -= onBtnUpgradesClick;
			UIEventListener.Get (shopMainView.btnDeals.gameObject).onClick -= onBtnDealsClick;
		}

		public override void viewDidDisAppear()
		{
			base.viewDidDisAppear();
			// Refreshes the player model once the hub is hidden; after a death the model is
			// updated without playing.
			if (GameManager.gameState == GameManager.GameStateEnum.OnPlayerDead)
			{
				PersonController.PlayerModelController.UpdateModelWithoutPlaying();
			}
			else
			{
				PersonController.PlayerModelController.UpdateModelWithPlaying();
			}
		}

		#endregion

		private void PlayBackAnimation()
		{
            GUIManager.nativeBack -= Close;
			GameInputManager.SetTouchEnabledState(false);
			_move[1].ResetToBeginning();
			_move[1].PlayForward();
			// Touch stays disabled while the hub slides out and comes back when the slide
			// finishes.
			_move[1].AddOnFinished(delegate () {
                GameInputManager.SetTouchEnabledState(true);
			});
            shopMainView.labelCoins.enabled = false;
            shopMainView.labelWrenches.enabled = false;
		}

		void onBtnHomeClick(GameObject sender)
		{
			Close();
		}

		void Close()
		{
			Music.SoundsManager.PlaySoundButtonClick();
			GUIManager.nativeBack -= Close;
			// Retargets the exit tween to the right, in place of the left target that the
			// constructor set for PlayBackAnimation.
			_move[1].to = new Vector3(_width, -124f , 0);
			// The hub is popped only after the slide completes, so the animation stays visible.
			_move[1].AddOnFinished(delegate() {
                navigationController.popViewController();
                GameInputManager.SetTouchEnabledState(true);
            });
			GameInputManager.SetTouchEnabledState(false);
			_move[1].ResetToBeginning();
			_move[1].PlayForward();
			MainMenuViewController.NeedRevertAlltMenu = true;
			shopMainView.alpha.PlayReverse();
		}

		void onBtnCoinsClick(GameObject sender)
		{
			Music.SoundsManager.PlaySoundButtonClick();
			// The popup is pushed before the hub starts sliding, so the child page already exists
			// while the hub moves away.
			navigationController.pushViewControllerPopup(new CoinViewController(GUIManager.sharedInstance.uiRoot));
			PlayBackAnimation();
		}

		void onBtnWrenchesClick(GameObject sender)
		{
			Music.SoundsManager.PlaySoundButtonClick();
			navigationController.pushViewControllerPopup(new WrencheViewController(GUIManager.sharedInstance.uiRoot));
			PlayBackAnimation();
		}

		void onBtnBoostersClick(GameObject sender)
		{
			Music.SoundsManager.PlaySoundButtonClick();
			navigationController.pushViewControllerPopup(new BoostersViewController(GUIManager.sharedInstance.uiRoot));
			PlayBackAnimation();
		}

		void onBtnCharactersClick(GameObject sender)
		{
			Music.SoundsManager.PlaySoundButtonClick();
			navigationController.pushViewControllerPopup(new CharactersViewController(GUIManager.sharedInstance.uiRoot));
			PlayBackAnimation();
		}

		void onBtnBikeClick(GameObject sender)
		{
			Music.SoundsManager.PlaySoundButtonClick();
			navigationController.pushViewControllerPopup(new BikesViewController(GUIManager.sharedInstance.uiRoot));
			PlayBackAnimation();
		}

		void onBtnUpgradesClick(GameObject sender)
		{
			Music.SoundsManager.PlaySoundButtonClick();
			navigationController.pushViewControllerPopup(new UpgradesViewController(GUIManager.sharedInstance.uiRoot));
			PlayBackAnimation();
		}
		void onBtnDealsClick(GameObject sender)
		{
			Music.SoundsManager.PlaySoundButtonClick();
			navigationController.pushViewControllerPopup(new DealViewController(GUIManager.sharedInstance.uiRoot));
			PlayBackAnimation();
		}
	}
}
