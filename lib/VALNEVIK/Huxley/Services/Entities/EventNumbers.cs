using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Transaction numbers: a prefix and six digits, one more than the highest used.</summary>
    public static class EventNumbers
    {
        public static string Next(IEnumerable<string> used, string prefix)
        {
            var numbers = used.Select(e => e ?? string.Empty)
                .Where(e => e.Length > prefix.Length && e.StartsWith(prefix) && e.Skip(prefix.Length).All(char.IsDigit))
                .Select(e => int.Parse(e.Substring(prefix.Length)));
            return prefix + (numbers.DefaultIfEmpty(0).Max() + 1).ToString("D6");
        }
    }
}
