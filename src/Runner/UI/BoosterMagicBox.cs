/*
 * A magic box booster: each purchase adds one to its amount, and no count label is updated.
 */
using UnityEngine;

namespace Runner.UI {
		public class BoosterMagicBox : BoosterItemBase {

				public override void BuyItem () {
						itemCount++;
						base.BuyItem();
				}

				public override void SetPrice ( string price = "" ) {
						base.SetPrice ( string.Empty );
				}
		}
}
