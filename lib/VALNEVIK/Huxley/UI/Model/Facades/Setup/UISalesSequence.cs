using System.ComponentModel;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Setup
{
    /// <summary>The next number of one kind of sale, as shown and edited: only the number is typed in.</summary>
    public class UISalesSequence
    {
        [Browsable(false)]
        public IdentifierSequenceEventType Type { get; set; }
        [ReadOnly(true)]
        public string TypeName { get; set; }
        public string DisplayID { get; set; }
        [ReadOnly(true)]
        public string ValidationError { get; set; }
    }
}
