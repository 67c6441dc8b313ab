using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.Utilities
{
    public static class SelectedRowsUtility
    {
        /// <summary>Whether the ids joined by commas fit in maxLength characters; if not, how many of them must be left out (the last ones first) to fit.</summary>
        public static bool CheckIfLengthIsValid(int maxLength, List<string> ids, out int numbersToUntick)
        {
            numbersToUntick = 0;
            var kept = ids.ToList();
            while (string.Join(",", kept).Length > maxLength)
            {
                kept.RemoveAt(kept.Count - 1);
                numbersToUntick++;
            }
            return numbersToUntick == 0;
        }
    }
}
