namespace VALNEVIK.Huxley.Utilities.Extensions
{
    public static class NumberExtensions
    {
        /// <summary>A change counter as an unsigned number (negative counters count as 0).</summary>
        public static ulong ToUlong(this long value)
        {
            return value < 0 ? 0UL : (ulong)value;
        }
    }
}
