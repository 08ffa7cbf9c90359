/*
 * Builds the magic box prize pool from the configured rewards and draws prizes from it by weight.
 * Each draw shuffles the weight/name pairs and walks them, subtracting each share from one uniform
 * number; a countable prize gets a second draw over its own weight/amount pairs to set Cost. The
 * chosen prize is left in CurrentItem for the caller to grant through Incremet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Runner.CollectedObjects;
using Random = UnityEngine.Random;

public class MagicBox
{
	// One generator for every draw: generators made within the same tick would share a seed.
	private static readonly System.Random rand = new System.Random();

    public MagicBox()
    {
		BoxItems = new List<MagicBoxItem>();

		foreach (MagicBoxReward reward in Settings.settings.bonusSettings.magicBoxSettings.MagicBoxRewards) {
			try {
				// A reward that throws while being built, such as a collection part with no
				// matching character, is skipped and the rest still load.
				switch (reward.Type) {
				case RewardType.Countable: {
						СountableReward item = new СountableReward (reward.Name, reward.Weight, null);

						item.SubItems = new List<KeyValuePair<int, string>>();
						if (reward.SubWeights != null) {
							foreach (var subItem in reward.SubWeights) {
								item.SubItems.Add (new KeyValuePair<int, string> (subItem.Weight, subItem.Amount.ToString ()));
							}
						}

						BoxItems.Add (item);
					}
					break;
				case RewardType.Collection: {
						СollectiblesReward collectibles = new СollectiblesReward (reward.Name, reward.Weight);
						// Collectibles whose character is already complete are left out of the
						// pool.
						if (!collectibles.Info.IsOpen) {
							BoxItems.Add (collectibles);
						}
					}
					break;
				case RewardType.Single: {
						BoxItems.Add (new SingleReward (reward.Name, reward.Weight));
					}
					break;
				}
			} catch (Exception) {
                				
			}
		}
		
    }

	/// <summary>
	/// The count is read from and written to the MagicBox boost's stored Amount.
	/// </summary>
	public int BoxAmount
	{
		get
		{
			return BonusManager.shared.BoostList.First(x => x.BonusType == Bonus.TypeOfBonus.MagicBox).Amount;
		}

		set
		{
			BonusManager.shared.BoostList.First(x => x.BonusType == Bonus.TypeOfBonus.MagicBox).Amount = value;
		}
	}

	public MagicBoxItem CurrentItem { get; set; }

	public List<MagicBoxItem> BoxItems { get; set; }

	public СollectiblesReward NewOpenCharacter { get; set; }

	public List<СollectiblesReward> GetReawrdCharacter()
	{
		return BoxItems.Where(x => x is СollectiblesReward).Cast<СollectiblesReward>().ToList();
	}

	public MagicBoxItem GetMagicBoxItem(string name)
	{
		return BoxItems.FirstOrDefault(x => x.Name == name);
	}

    /// <summary>
    /// Draws without replacement from a copy, so inputList is left as is and each element appears
    /// exactly once.
    /// </summary>
    private List<E> ShuffleList<E>(List<E> inputList)
    {
        List<E> randomList = new List<E>();

        List<E> tempList = new List<E>(inputList);
        int randomIndex = 0;
        while (tempList.Count > 0)
        {
            randomIndex = rand.Next(0, tempList.Count);
            randomList.Add(tempList[randomIndex]);
            tempList.RemoveAt(randomIndex);
        }

        return randomList;
    }

	public string GetRandomItemName(List<KeyValuePair<int, string>> list = null)
	{

		СountableReward item = null;
		bool shuffled = false;
        try {

		// Top-level draw: pairs come from BoxItems minus completed collectibles and the result
		// sets CurrentItem; a passed list is a sub-draw that leaves CurrentItem alone.
		if (list == null) {
			list = new List<KeyValuePair<int, string>>();
			foreach (MagicBoxItem boxItem in BoxItems) {
				if (boxItem is СollectiblesReward) {
					СollectiblesReward collectibles = boxItem as СollectiblesReward;
					if (collectibles.Info.IsOpen) {
						continue;
					}
				}

				list.Add (new KeyValuePair<int, string> (boxItem.Chance, boxItem.Name));
			}
		} else {
			shuffled = true;
		}

		list = ShuffleList(list);

		double sum = list.Sum(x => x.Key);
		double new_rand = rand.NextDouble();

		foreach (KeyValuePair<int, string> pair in list) {
			// E.g. shuffled weights (1,"A"), (3,"B"), sum 4, roll 0.6: 0.6 < 0.25 fails and the
			// roll drops to 0.35, then 0.35 < 0.75 picks "B".
			if (new_rand < pair.Key / sum) {
				item = BoxItems.FirstOrDefault(x => x.Name == pair.Value) as СountableReward;
				if (item != null) {
					// The sub-draw returns an amount string, e.g. from (3,"100") and (1,"500") it
					// returns "100" three times in four; a non-numeric amount throws into the
					// catch.
					item.Cost = int.Parse (GetRandomItemName (item.SubItems));
				}
				

				if (!shuffled) {
					CurrentItem = BoxItems.FirstOrDefault(x => x.Name == pair.Value);
				}

				return pair.Value;
			} else {
				new_rand -= pair.Key / sum;
			}
		}

		// Reached when no share was picked, e.g. all weights zero so each share is NaN;
		// CurrentItem becomes the first box item, which need not match the returned name, and an
		// empty list returns null.
		if (!shuffled) {
			CurrentItem = BoxItems.FirstOrDefault();
		}


		return list.FirstOrDefault().Value;
        }
        catch (Exception)
        {
            // A failed draw leaves no earlier prize as the current one.
            if (!shuffled) {
                CurrentItem = null;
            }
            return string.Empty;

        }
    }

}

public class СountableReward : MagicBoxItem
{
	public СountableReward(string name, int chance, List<KeyValuePair<int, string>> subItems) : base(name, chance)
	{
		SubItems = subItems;
	}

	public List<KeyValuePair<int, string>> SubItems { get; set; }

	public int Cost { get; set; }

	/// <summary>
	/// Grants by name: "Coins" adds Cost coins, "Jerrycan" adds one fuel boost whatever Cost is,
	/// anything else adds Cost keys; Cost comes from this item's last draw.
	/// </summary>
	public override void Incremet()
	{
		if (Name.Contains("Coins"))
		{
			DataManager.playerState.AddCoinCount(Cost);
		}
		else if (Name.Contains("Jerrycan"))
		{
			BonusManager.shared.BoostList.First(x => x.BonusType == Bonus.TypeOfBonus.MotoFuel).Amount++;
		}
		else
		{
			DataManager.playerState.IncreaseKeyCount(Cost);
		}
		Stats.Statistics.CustomEventWithParametrs(Stats.Events.Magic_Box_reward, new Dictionary<string, string>
		{
			{"Reward Name", Name},
			{ "Count", Cost.ToString()}
		});
	}
}
