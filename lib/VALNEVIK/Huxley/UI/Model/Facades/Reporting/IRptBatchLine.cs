using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Reporting
{
    /// <summary>A report that can be put in a batch, under its group and subgroup.</summary>
    public interface IRptBatchLine
    {
        string Group { get; }
        string SubGroup { get; }
        ReportTypes ReportType { get; }
        string Name { get; }
    }
}
