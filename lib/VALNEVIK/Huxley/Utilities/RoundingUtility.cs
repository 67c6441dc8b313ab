using System;

namespace VALNEVIK.Huxley.Utilities
{
    /// <summary>Rounding of money: local currency amounts to cents, half away from zero.</summary>
    public static class RoundingUtility
    {
        public static decimal RoundLocalCurrency(decimal amount)
        {
            return Math.Round(amount, 2, MidpointRounding.AwayFromZero);
        }
    }
}
