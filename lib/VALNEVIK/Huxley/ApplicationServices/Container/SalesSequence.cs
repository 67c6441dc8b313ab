/*
 * One numbering sequence: its identifier event type and the ID shown for it.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class SalesSequence : ISalesSequence
    {
        public IdentifierSequenceEventType Type { get; set; }
        public string DisplayID { get; set; }
    }
}
