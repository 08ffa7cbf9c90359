/*
 * Shop item that adds no behaviour of its own to ShopItemBase.
 */
using UnityEngine;

namespace Runner.UI
{
	public class DealSponsoredVideo : ShopItemBase
	{

	}
}
