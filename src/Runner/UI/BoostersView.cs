/*
 * Holds the boosters screen widgets. On Awake it starts the slide-in tween from its beginning. It
 * also turns on its own darkness overlay only when the main shop's shared darkness object is
 * missing.
 */
using UnityEngine;
using System.Security.Policy;
using Runner.PersonController;
using static Stats;
using Runner.UI;
using Runner.Missions;
using Runner.Music;
using Runner.InAppPurchase;

namespace Runner.UI {
		public class BoostersView: MonoBehaviour {
				public UILabel labelCoins;
				public UILabel labelWrenches;
				public UIButtonColor btnHome;
				public UIButtonColor btnUpCoins;
				public UIButtonColor btnUpWrenches;
				public UIGrid grid;
				public GameObject tweenSprite;
				public GameObject darkness;
				public TweenAlpha alpha;
				public TweenAlpha tw_alpha_bg;

				void Awake () {
						tweenSprite.GetComponents<TweenPosition>()[0].ResetToBeginning();
						tweenSprite.GetComponents<TweenPosition>()[0].PlayForward();
						// This null check matches the one BoostersViewController does before it
						// touches ShopMainController statics.
						if ( ShopMainController._darkness == null ) {
								darkness.SetActive ( true );
						}
				}
		}
}
