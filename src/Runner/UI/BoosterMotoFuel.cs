/*
 * A fuel booster: each purchase adds one to its stored amount and refreshes the item count label.
 */
using UnityEngine;

namespace Runner.UI {
		public class BoosterMotoFuel : BoosterItemBase {

				public override void BuyItem () {
						itemCount++;
						labelItemCount.text = itemCount.ToString();
						base.BuyItem();
				}

				public override void SetPrice ( string price = "" ) {
						base.SetPrice ( string.Empty );
				}
		}
}
