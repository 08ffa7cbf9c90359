/*
 * Base for one-time purchases: Start calls checkItemForPurchasing, and BuyItem runs the base
 * purchase and then setItemCompleated. Both hooks are empty here, so subclasses supply the checks
 * and the completed state.
 */
using Runner.InAppPurchase;
using  Runner.ToggleBtn;
using UnityEngine;

namespace Runner.UI
{
	public class NonConsumableBase : IAPShopItemBase
	{
		protected UIToggleStateBtn toggleBtn = null;
		
		public override void Start ()
		{
			checkItemForPurchasing();
		}
		
		public virtual void checkItemForPurchasing()
		{

		}
		
		public override void BuyItem()
		{
			base.BuyItem();
			
			setItemCompleated();
		}
		
		public virtual void setItemCompleated()
		{
			
		}
		
	}
}
