using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters.API
{
    /// <summary>How the next new quote is started: blank or from a schedule.</summary>
    public interface ISaleQuoteResetParameters
    {
        int? CardId { get; set; }
        bool LoadRecurring { get; set; }
        int ActionId { get; set; }
        LayoutType SessionLayout { get; set; }
    }
}
