/*
 * Prize types for the magic box: each has a name, a draw weight in Chance, and an Incremet that
 * grants it to the player and logs a reward event. Single prizes may add one boost unit,
 * collection prizes add one part toward a character.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class MagicBoxItem
{
	public MagicBoxItem(string name, int chance)
	{
        Name = name;
        Chance = chance;
    }

	public string Name { get; set; }

	public int Chance { get; set; }

	public abstract void Incremet();
}

public class SingleReward : MagicBoxItem
{
    public SingleReward(string name, int chance) : base(name, chance)
    {}

    public override void Incremet()
    {
        // Only these two names change stock; any other single prize is just logged.
        switch(Name)
        {
            case "Score Booster":
                var bonus = BonusManager.shared.BoostList.First(x => x.BonusType == Bonus.TypeOfBonus.AdditionalScore);
                bonus.Amount++;
            break;

            case "Coins Booster":
                var bonus2 = BonusManager.shared.BoostList.First(x => x.BonusType == Bonus.TypeOfBonus.DoubleCoin);
                bonus2.Amount++;
            break;
        }

        var eventDict = new Dictionary<string, string>()
        {
            { "Reward Name", Name },
            { "Count", "1" }
        };
        Stats.Statistics.CustomEventWithParametrs(Stats.Events.Magic_Box_reward, eventDict);
    }
}

public class СollectiblesReward : MagicBoxItem
{
	public RewardCharacter Info
    {
        get
        {
            // First throws when no character has this part name.
            return BonusManager.shared.RewardCharacters.First(x => x.PartName == Name);
        }
    }

    public СollectiblesReward(string name, int chance) : base(name, chance)
	{}

    public override void Incremet()
    {
        // The part count is read from storage and saved plus one; once it reaches the character's
        // cost, the character is recorded as newly opened and its skin unlocked.
        Info.CurrentAmount++;
        if(Info.IsOpen == true)
        {
            BonusManager.shared.magicBox.NewOpenCharacter = this;
            DataManager.playerState.SetPlayerSkinAvailable(Runner.PersonController.PlayerModelController.GetPlayerIndexByName(Info.Name), true);
        }

        var eventDict = new Dictionary<string, string>()
        {
            { "Reward Name", Name },
            { "Count", "1" }
        };
        Stats.Statistics.CustomEventWithParametrs(Stats.Events.Magic_Box_reward, eventDict);
    }
}
