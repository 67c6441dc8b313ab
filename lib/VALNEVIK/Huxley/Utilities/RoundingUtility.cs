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

        /// <summary>The amount to that many decimals (an exchange rate to eight), half away from zero.</summary>
        public static decimal Round(decimal amount, int decimals)
        {
            return Math.Round(amount, decimals, MidpointRounding.AwayFromZero);
        }
    }
}
