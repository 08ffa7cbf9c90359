/*
 * Shared base for booster shop items. Each item finds its Bonus by matching Title, and SetPrice
 * shows the cost with a coin or wrench icon.
 */
using UnityEngine;
using System.Linq;

namespace Runner.UI {
		public class BoosterItemBase : ShopItemBase {
				public UILabel labelCoinsCount;
				public UILabel labelKeysCount;
				public UILabel labelItemCount;
				public UISprite Coins;
				public UISprite Wrench;

				/// <summary>
				/// Looked up again on every access by UIName equal to Title. First throws if no
				/// boost in the list matches.
				/// </summary>
				public Bonus bonus {
						get {
								return BonusManager.shared.BoostList.First ( x => x.UIName == this.Title );
						}
				}

				/// <summary>
				/// Reads and writes Amount on the matched Bonus, so subclasses raise the count
				/// through this property.
				/// </summary>
				public virtual int itemCount {
						get { return bonus.Amount; }
						protected set { bonus.Amount = value; }
				}

				public override void SetPrice ( string price = "" ) {

						// Any currency other than COINS shows the wrench icon and the keys label.
						if ( bonus.CurrencyType == Bonus.TypeOfCurrency.COINS ) {
								Coins.gameObject.SetActive ( true );
								Wrench.gameObject.SetActive ( false );
								// An empty price means the cost is looked up again from the bonus
								// of the same BonusType.
								if ( price == string.Empty ) {
										this.Price = BonusManager.shared.BoostList.First ( x => x.BonusType == bonus.BonusType ).Cost.ToString();
								}
								labelCoinsCount.gameObject.SetActive ( true );
								labelCoinsCount.text = this.Price;

						} else {
								Coins.gameObject.SetActive ( false );
								Wrench.gameObject.SetActive ( true );
								if ( price == string.Empty ) {
										this.Price = BonusManager.shared.BoostList.First ( x => x.BonusType == bonus.BonusType ).Cost.ToString();
								}
								labelKeysCount.gameObject.SetActive ( true );
								labelKeysCount.text = this.Price;
						}
						// The item-count label is optional, so it is only written when it is
						// assigned.
						if ( labelItemCount != null ) {
								labelItemCount.text = bonus.Amount.ToString();
						}
						base.SetPrice ( string.Empty );
				}
		}
}
