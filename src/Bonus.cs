/*
 * One purchasable boost kind with its price and currency; the owned count is never held in memory
 * but read from and saved to the Bonuses table under the kind's name.
 */
using System;
[Serializable]
public class Bonus
{
	public enum TypeOfBonus
	{
		DoubleCoin,
		AdditionalScore,
		MagicBox,
        MotoFuel,
		NONE
	}

	public enum TypeOfCurrency
	{
		COINS,
		WRENCHES,
		COLLECT
	}

	public int Amount
	{
		get
		{
		    int amount;
            Int32.TryParse(DbHelper.GetGameAndPlayerSettings(BonusType.ToString(), DbHelper.Tables.Bonuses), out amount);
			return amount;
		}

		set
		{
			_amount = value;
			DbHelper.SaveNow(BonusType.ToString(), _amount, DbHelper.Tables.Bonuses);
		}
	}

	public TypeOfBonus BonusType;

	public int Cost;

	public TypeOfCurrency CurrencyType;

	private int _amount;

	public string UIName;
}
