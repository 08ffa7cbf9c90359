/*
 * Holds the coin shop's widgets. On Awake it restarts the first TweenPosition on tweenSprite so
 * the panel slides in.
 */
using UnityEngine;
using System.Security.Policy;
using Runner.PersonController;
using Runner.UI;

namespace Runner.UI {
		public class CoinView : MonoBehaviour {

				public UILabel labelCoins;
				public UILabel labeWrenches;
				public UIButtonColor btnHome;

				public UIButtonColor btnUpCoins;
				public UIButtonColor btnUpWrenches;
				public UIGrid coinsGrid;
				public GameObject tweenSprite;
				public GameObject darkness;

				void Awake () {
						tweenSprite.GetComponents<TweenPosition>()[0].ResetToBeginning();
						tweenSprite.GetComponents<TweenPosition>()[0].PlayForward();
				}
		}
}
