using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Setup
{
    /// <summary>The next number of one kind of sale, as shown and edited.</summary>
    public class UISalesSequence
    {
        public IdentifierSequenceEventType Type { get; set; }
        public string TypeName { get; set; }
        public string DisplayID { get; set; }
        public string ValidationError { get; set; }
    }
}
