/*
 * Holds the deals screen's widgets: balance labels, the home and purchase buttons, the deal grid
 * and the darkness overlay. On Awake it restarts the first TweenPosition on tweenSprite so the
 * panel slides in.
 */
using UnityEngine;

namespace Runner.UI
{
	public class DealsView : MonoBehaviour
	{
		public 	UILabel 		labelCoins;
		public 	UILabel 		labelWrenches;
		public 	UIButtonColor 	btnHome;
		public 	UIButtonColor 	btnUpCoins;
		public 	UIButtonColor 	btnUpWrenches;
		public 	UIButtonColor 	btnVideoForBox;
		public 	UIButtonColor 	btnDoubleCoins;
		public 	UIGrid			dealGrid;
		public GameObject tweenSprite;
		public GameObject darkness;
		
		private void Awake()
		{
			TweenPosition tp = tweenSprite.GetComponents<TweenPosition>()[0];
			tp.ResetToBeginning();
			tp.PlayForward();
		}
		
	}
}
