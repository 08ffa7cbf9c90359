/*
 * Holds one bike ability's display data and turns a per-ability progress fraction in
 * DataManager.playerState into upgrade counts and shown values. Each ability has four methods
 * whose names are a fixed prefix plus a suffix such as LongMagnet. The generic Improve,
 * GetImproveCount, GetAbsoluteValue and GetNextValue build that name from AbilityName and call the
 * matching method by reflection. Every upgrade adds the same 0.1 step to the shared player-state
 * progress, so any later read sees the new value at once.
 */
using System;
using UnityEngine;

[Serializable]
public class Ability
{
    public string AbilityName;
    /// <summary>
    /// These are text templates: AbilityUpgrade replaces each "#" in AbilityDiscription with the
    /// current value, and each "#" in AbilityValue with the next one.
    /// </summary>
    public string AbilityDiscription;
    public string AbilityValue;
    /// <summary>
    /// This scales the progress fraction into the shown value (MaxValue × progress), so with
    /// MaxValue 10 and progress 0.3 the current value is 3.
    /// </summary>
    public float MaxValue;
    public string Grade;
    /// <summary>
    /// This is the step each Improve call adds, and the unit that GetImproveCount counts in.
    /// </summary>
    private float _improveDelta = 0.1f;

    // Improve
    public void ImproveLongDoubleScore()
    {
        DataManager.playerState.LongDoubleScoreProgress += _improveDelta;
    }
    public void ImproveLongHighJump()
    {
        DataManager.playerState.LongHighJumpProgress += _improveDelta;
    }
    public void ImproveLongMagnet()
    {
        DataManager.playerState.LongMagnetProgress += _improveDelta;
    }
    public void ImproveAdditionalCoins()
    {
        DataManager.playerState.AdditionalCoinsProgress += _improveDelta;
    }
    public void ImproveSecondLife()
    {
        DataManager.playerState.ResurrectionChanceProgress += _improveDelta;
    }
    // Improve count
    public int GetImproveCountLongDoubleScore()
    {
        // This counts the 0.1 steps above deafultBikeBonusValue. Rounding to one decimal through
        // decimal absorbs float drift from repeated additions of 0.1f: a difference of 0.29999998
        // becomes 0.3, which divided by 0.1 gives 3. Without the rounding, the int cast would
        // truncate 2.9999997 to 2.
        var result = DataManager.playerState.LongDoubleScoreProgress - DataManager.playerState.deafultBikeBonusValue;
        var rounded = (float)Math.Round((decimal)result, 1);
        var delt = rounded / _improveDelta;
        return (int)delt;
    }
    public int GetImproveCountLongHighJump()
    {
        var result = DataManager.playerState.LongHighJumpProgress - DataManager.playerState.deafultBikeBonusValue;
        var rounded = (float)Math.Round((decimal)result, 1);
        var delt = rounded / _improveDelta;
        return (int)delt;
    }
    public int GetImproveCountLongMagnet()
    {
        var result = DataManager.playerState.LongMagnetProgress - DataManager.playerState.deafultBikeBonusValue;
        var rounded = (float)Math.Round((decimal)result, 1);
        var delt = rounded / _improveDelta;
        return (int)delt;
    }
    public int GetImproveCountAdditionalCoins()
    {
        var result = DataManager.playerState.AdditionalCoinsProgress - DataManager.playerState.deafultBikeBonusValue;
        var rounded = (float)Math.Round((decimal)result, 1);
        var delt = rounded / _improveDelta;
        return (int)delt;
    }
    public int GetImproveCountSecondLife()
    {
        var result = DataManager.playerState.ResurrectionChanceProgress - DataManager.playerState.deafultBikeBonusValue;
        var rounded = (float)Math.Round((decimal)result, 1);
        var delt = rounded / _improveDelta;
        return (int)delt;
    }
    // Get absolute value
    public float GetAbsoluteValueLongDoubleScore()
    {
        return MaxValue * DataManager.playerState.LongDoubleScoreProgress;
    }
    public float GetAbsoluteValueLongHighJump()
    {
        return MaxValue * DataManager.playerState.LongHighJumpProgress;
    }
    public float GetAbsoluteValueLongMagnet()
    {
        return MaxValue * DataManager.playerState.LongMagnetProgress;
    }
    public float GetAbsoluteValueAdditionalCoins()
    {
        return MaxValue * DataManager.playerState.AdditionalCoinsProgress;
    }
    public float GetAbsoluteValueSecondLife()
    {
        return MaxValue * DataManager.playerState.ResurrectionChanceProgress;
    }
    // Get Next value
    public float GetNextValueLongDoubleScore()
    {
        // This previews the value one step ahead: with MaxValue 10 and progress 0.3 it returns 4,
        // while GetAbsoluteValueLongDoubleScore returns 3.
        return MaxValue * (DataManager.playerState.LongDoubleScoreProgress + _improveDelta);
    }
    public float GetNextValueLongHighJump()
    {
        return MaxValue * (DataManager.playerState.LongHighJumpProgress + _improveDelta);
    }
    public float GetNextValueLongMagnet()
    {
        return MaxValue * (DataManager.playerState.LongMagnetProgress + _improveDelta);
    }
    public float GetNextValueAdditionalCoins()
    {
        return MaxValue * (DataManager.playerState.AdditionalCoinsProgress + _improveDelta);
    }
    public float GetNextValueSecondLife()
    {
        return MaxValue * (DataManager.playerState.ResurrectionChanceProgress + _improveDelta);
    }

    // Get count
    public int GetImproveCount()
    {
        var type = typeof(Ability);
        // AbilityName must equal one of the suffixes above; for example, "LongMagnet" selects
        // GetImproveCountLongMagnet. Type.GetMethod finds only public methods and returns null for
        // a name with no match.
        var method = type.GetMethod("GetImproveCount" + AbilityName);
        // The cast unboxes the object that Invoke returns, so the selected method must return
        // exactly int.
        return (int)method.Invoke(this, null);
    }

    // Improve
    public void Improve()
    {
        var type = typeof(Ability);
        var method = type.GetMethod("Improve" + AbilityName);
        method.Invoke(this, null);
    }
    // Get Absolut value
    public float GetAbsoluteValue()
    {
        var type = typeof(Ability);
        var method = type.GetMethod("GetAbsoluteValue" + AbilityName);
        return (float)method.Invoke(this, null);
    }
    // Get Next value
    public float GetNextValue()
    {
        var type = typeof(Ability);
        var method = type.GetMethod("GetNextValue" + AbilityName);
        return (float)method.Invoke(this, null);
    }
}
