/*
 * Progress toward one unlockable character: the part count is stored in the Bonuses table under
 * PartName plus "_Amount", and the character is open once it reaches the CostInCollection set for
 * its Name.
 */
using System;

public class RewardCharacter
{
	public string Name { get; set; }

	public bool IsOpen => CurrentAmount >= MaxAmount;

	public int MaxAmount => Settings.settings.coinsPurchaseSettings.Players.Find(x => x.Name == Name).CostInCollection;
    
	private int _amount;
    
    public string PartName { get; set; }

    public int CurrentAmount
    {
        get
        {
			return Convert.ToInt32(DbHelper.GetGameAndPlayerSettings(PartName + "_Amount", DbHelper.Tables.Bonuses));
        }
        set
        {
            _amount = value;
            DbHelper.SaveNow(PartName + "_Amount", _amount, DbHelper.Tables.Bonuses);
        }
    }
}
