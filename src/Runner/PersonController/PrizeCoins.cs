using System;
using UnityEngine;

namespace Runner.PersonController
{
	/// <summary>
	/// The coin-bag prize of a run. Coins picked up since the last prize (counted by Stats) fill the
	/// bag; prize n (from 0) needs ReqCoinsStep * (n + 1) coins and pays AwardPercent percent of
	/// that. A full bag is placed on a spawner ahead; taking it or passing it starts the next one.
	/// </summary>
	public static class PrizeCoins
	{
		public static event Action CollectPrize;
		public static event Action LosePrize;

		/// <summary>
		/// Set when the bag is full; the next spawner to activate places the prize and clears it.
		/// </summary>
		public static bool IsCoinsPrizeNeedShowInSpawner { get; private set; }

		static int prizeNumber;
		static bool isPrizePending;

		/// <summary>
		/// A new run starts again with the first, smallest prize.
		/// </summary>
		public static void ResetPrize()
		{
			prizeNumber = 0;
			isPrizePending = false;
			IsCoinsPrizeNeedShowInSpawner = false;
		}

		public static int GetRequaredCoinsToPrizeCount()
		{
			return Settings.settings.gameSettings.ReqCoinsStep * (prizeNumber + 1);
		}

		public static int GetCoinsPrizeSize()
		{
			return GetRequaredCoinsToPrizeCount() * Settings.settings.gameSettings.AwardPercent / 100;
		}

		/// <summary>
		/// How full the bag is, from 0 to 1.
		/// </summary>
		public static float GetCompleteProgress()
		{
			return Mathf.Clamp01((float)Stats.GetCoinsCountWithoutAdditives() / GetRequaredCoinsToPrizeCount());
		}

		public static int GetCompletePercent()
		{
			return (int)(GetCompleteProgress() * 100);
		}

		/// <summary>
		/// Called on every coin picked up: once the bag is full, the prize is sent to a spawner
		/// ahead of the player.
		/// </summary>
		public static void CheckCoinsAmount()
		{
			if (isPrizePending || Stats.GetCoinsCountWithoutAdditives() < GetRequaredCoinsToPrizeCount())
			{
				return;
			}
			isPrizePending = true;
			IsCoinsPrizeNeedShowInSpawner = true;
			PlatformManager.sharedInstance.ActivatePrize();
		}

		public static void SetCoinsPrizeShowedInSpawner()
		{
			IsCoinsPrizeNeedShowInSpawner = false;
		}

		/// <summary>
		/// The player took the bag: its coins are added without the double-coin and coin-factor
		/// scaling, before the listeners read the next prize's size.
		/// </summary>
		public static void SendCollectPrizeEvent()
		{
			DataManager.playerState.IncreaseCoinCountWithoutBonusScale(GetCoinsPrizeSize());
			Stats.playerInfoPerDie.CoinsBag++;
			NextPrize();
			if (CollectPrize != null)
			{
				CollectPrize();
			}
		}

		public static void SendLosePrizeEvent()
		{
			Stats.playerInfoPerDie.MissCoinsBag++;
			NextPrize();
			if (LosePrize != null)
			{
				LosePrize();
			}
		}

		static void NextPrize()
		{
			isPrizePending = false;
			IsCoinsPrizeNeedShowInSpawner = false;
			prizeNumber++;
			Stats.FillCoinsToPrizeComplete();
		}
	}
}
