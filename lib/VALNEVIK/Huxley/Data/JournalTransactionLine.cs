/*
 * Holds a reference to one journal transaction as a line.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class JournalTransactionLine : IJournalTransactionLine
    {
        public IJournalTransaction Transaction { get; set; }
    }
}
