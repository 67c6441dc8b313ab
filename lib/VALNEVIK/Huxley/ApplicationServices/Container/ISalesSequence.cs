using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    /// <summary>The number the next sale of a kind gets.</summary>
    public interface ISalesSequence
    {
        IdentifierSequenceEventType Type { get; set; }
        string DisplayID { get; set; }
    }
}
