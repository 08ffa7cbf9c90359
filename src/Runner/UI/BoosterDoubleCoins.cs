/*
 * A double-coins booster: each purchase adds one to its stored amount and updates its count label.
 */
namespace Runner.UI {
		public class BoosterDoubleCoins : BoosterItemBase {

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
