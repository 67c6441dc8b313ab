using System;

namespace VALNEVIK.Huxley.Utilities
{
    public static class DecimalExtensions
    {
        /// <summary>The amount rounded to the places given, halves away from zero.</summary>
        public static decimal Round(this decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }
    }
}
