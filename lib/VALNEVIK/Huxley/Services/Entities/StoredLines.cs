using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Makes an event's lines storable (each of the stored line type) in the list the screen
    /// holds, so lines the screen keeps stay those that are saved, also after a refused save.
    /// </summary>
    internal static class StoredLines
    {
        public static IList<TLine> Concrete<TLine, TStored>(IList<TLine> lines, Func<IEnumerable<TLine>, IList<TLine>> copy) where TStored : TLine
        {
            if (lines == null || lines.IsReadOnly)
            {
                return copy(lines);
            }
            var copies = copy(lines);
            for (var i = 0; i < lines.Count; i++)
            {
                if (!(lines[i] is TStored))
                {
                    lines[i] = copies[i];
                }
            }
            return lines;
        }
    }
}
