/*
 * One day's reward: a currency code (COIN, KEY or BOX) and an amount. ReciveAwards credits coins
 * or keys by currencyCount, while BOX adds a single box to the bonus manager whatever the count.
 */
using System;
using Assets.Sources.Managers;
using Random = UnityEngine.Random;

namespace Runner.Missions.DailyMission
{
	public	class DailyMissionDay
	{
		public	static	readonly	int	COIN = 0;
		public	static	readonly	int	KEY = 1;
		public	static	readonly	int	BOX = 2;

		public	int	dailyCurrency;
		public	int	currencyCount;

		public DailyMissionDay ()
		{
		}

		public DailyMissionDay (int currency, int count)
		{
			dailyCurrency = currency;
			currencyCount = count;
		}

		public	void	ReciveAwards ()
		{
			if (dailyCurrency == COIN)
			{
				DataManager.playerState.AddCoinCount (currencyCount);
			}
			else if (dailyCurrency == BOX)
			{
				BonusManager.shared.TakeBox = true;
				BonusManager.shared.ActiveRuneObjects.Add("Box");
				BonusManager.shared.magicBox.BoxAmount++;
			}
			else
			{
				// Any code other than COIN or BOX, not only KEY, pays out keys.
				DataManager.playerState.AddKeyCount (currencyCount);
			}
		}
	}
}
