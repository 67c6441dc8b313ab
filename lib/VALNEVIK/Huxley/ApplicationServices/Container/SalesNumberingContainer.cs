/*
 * Pairs a flag for separate sales numbering with the list of sequences. Sequences starts null.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class SalesNumberingContainer : ISalesNumberingContainer
    {
        public bool UseSeparateNumbering { get; set; }
        public IList<ISalesSequence> Sequences { get; set; }
    }
}
