/*
 * One day tab in the daily missions strip: it switches between the coin and key containers, the
 * done mark, and the normal or today widget, and writes the price into whichever currency label is
 * showing. SetDayCurrencyType must run before SetDayPrice, since the price goes to the active
 * container.
 */
using UnityEngine;
using Runner.Missions.DailyMission;
namespace Runner.UI
{
	public class DayTabController : MonoBehaviour
	{
		public UIWidget					widgetDay;
		public UIWidget					widgetToday;
		public UISprite					spriteDone;
		public UIWidget                 containerCoin;
		public UILabel					labelCoinPrice;
		public UIWidget                 containerKey;
		public UILabel					labelKeyPrice;

		public void SetDayCurrencyType(int typeRewardCurrency)	
		{
			if(typeRewardCurrency == DailyMissionDay.COIN)
			{
				containerCoin.gameObject.SetActive(true);	
				containerKey.gameObject.SetActive(false);
			}
			else
			{
				containerKey.gameObject.SetActive(true);	
				containerCoin.gameObject.SetActive(false);
			}
		}
		
		public void SetDayDone(bool val)	
		{
			// The done sprite may be absent on some tabs, in which case nothing changes.
			if(spriteDone != null)
				spriteDone.gameObject.SetActive(val);	
		}
		
		public void SetDayPrice(string val)				
		{
			// The tab object named "Day5" never receives a price.
			if(gameObject.name == "Day5")
				return;
			
			if(containerCoin.gameObject.activeSelf)
			{
				if(labelCoinPrice != null)
					labelCoinPrice.text = val;
			}
			else
			{
				if(labelKeyPrice != null)
					labelKeyPrice.text = val;
			}
		}
		
		public void SetDayActive(bool val)	
		{
			if(val)
			{
				widgetDay.gameObject.SetActive(false);
				widgetToday.gameObject.SetActive(true);
			}
			else
			{
				widgetDay.gameObject.SetActive(true);
				widgetToday.gameObject.SetActive(false);
			}
		}
	}

}
