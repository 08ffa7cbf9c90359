/*
 * Shows today's daily mission in the rune panel: its price in coins or keys, the rune sprite, the
 * titles, and a countdown to 22:00 local time. UpdateDayInfo reads DailySettings and
 * DailyMissionManager to fill the labels, then starts the countdown coroutine if it is not already
 * running. OnDisable stops the coroutine and clears the flag, so the next UpdateDayInfo after
 * re-enabling starts it again.
 */
using System;
using UnityEngine;
using System.Collections;
using Runner.Missions.DailyMission;

public class DailyRuneController : MonoBehaviour
{
	private const string newDayIcon = "NewDay"; // если квест пройден
	
	public UILabel					labelMissionTitle;
	public UISprite					spriteRune;
	public UILabel					labelPriceCoin;
	public UISprite					spriteBagCoin;
	public UILabel					labelPriceKey;
	public UISprite					spriteBagKey;
	public UILabel					labelTimeTitle;
	public UILabel					labelTime;
	
	DateTime time;
	
	/// <summary>
	/// Set when coroutineTime is started and cleared in OnDisable, so repeated UpdateDayInfo calls
	/// never start a second countdown.
	/// </summary>
	bool CR_running;
	
	int updateTimeDelay = 1;
	
	public void UpdateDayInfo()
	{
		// The current day's entry in daysPriceList decides whether the price goes to the coin
		// label or the key label.
		bool isCoinCurency = DailySettings.sharedInstance.daysPriceList[DailySettings.sharedInstance.currentDayNumber].dailyCurrency == DailyMissionDay.COIN;
		
		if (isCoinCurency)
			labelPriceCoin.text = DailyMissionManager.sharedInstance.GetDailyMissionPrice().ToString();
		else
			labelPriceKey.text = DailyMissionManager.sharedInstance.GetDailyMissionPrice().ToString();
			
		// Once the mission is completed, both price groups are hidden whatever the currency.
		labelPriceCoin.gameObject.SetActive(isCoinCurency && !DailyMissionManager.sharedInstance.isDailyMissionCompleted);
		spriteBagCoin.gameObject.SetActive(isCoinCurency && !DailyMissionManager.sharedInstance.isDailyMissionCompleted);
		labelPriceKey.gameObject.SetActive(!isCoinCurency && !DailyMissionManager.sharedInstance.isDailyMissionCompleted);
		spriteBagKey.gameObject.SetActive(!isCoinCurency && !DailyMissionManager.sharedInstance.isDailyMissionCompleted);
		
		if (DailyMissionManager.sharedInstance.isDailyMissionCompleted)
		{ 
			spriteRune.spriteName = newDayIcon;
			labelTimeTitle.text = "[b]Next: ";
			labelMissionTitle.text = "[b]Back tomorrow and get more!";
		}
		else
		{
			spriteRune.spriteName = DataManager.playerState.CurrentDailyMissionType;
			labelTimeTitle.text = "[b]Left: ";
			labelMissionTitle.text = "[b]Find this package and delivery it!";
		}
		
		if (!CR_running)
		{
			// Started by name so that StopCoroutine("coroutineTime") in OnDisable can stop it.
			StartCoroutine("coroutineTime");
			CR_running = true;
		}
	}
	
	void OnDisable()
	{
		StopCoroutine("coroutineTime");
		CR_running = false;
	}
	
	IEnumerator coroutineTime()
	{
		while (true)
		{
			time = DateTime.Now;
			
			DateTime finishDate = new DateTime();
			// The deadline is 22:00 today, or 22:00 tomorrow once that hour is reached; at 21:30
			// the label shows 00:30:00, at 23:15 it shows 22:45:00.
			if (time.Hour < 22)
				finishDate = new DateTime(time.Year, time.Month, time.Day, 22, 0, 0);
			else
				finishDate = new DateTime(time.Year, time.Month, time.Day, 22, 0, 0).AddDays(1);
			
			TimeSpan left = finishDate.Subtract(DateTime.Now);
			
			// The remaining time stays under 24 hours, so Hours holds the whole hour count.
			string hour = InsertZero(left.Hours.ToString());
			string minute = InsertZero(left.Minutes.ToString());
			string second = InsertZero(left.Seconds.ToString());
			
			labelTime.text = "[b]" + hour + ":" + minute + ":" + second;
			
			yield return new WaitForSeconds(updateTimeDelay);
		}
	}
	
	private string InsertZero(string str)
	{
		// Pads a single digit to two, so "7" becomes "07".
		return str.Length < 2 ? "0" + str : str;
	}
	
}
