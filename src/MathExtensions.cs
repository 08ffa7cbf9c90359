using System;

/// <summary>
/// Integer rounding helpers.
/// </summary>
public static class MathExtensions
{
    /// <summary>
    /// Rounds to the nearest multiple of step, halves away from zero: with step 100, 235 gives 200,
    /// 250 gives 300.
    /// </summary>
    public static int Round(int value, int step)
    {
        return (int)Math.Round((double)value / step, MidpointRounding.AwayFromZero) * step;
    }
}
