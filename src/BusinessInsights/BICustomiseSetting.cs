using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.BusinessInsights
{
    /// <summary>A business insight tile the user shows: its group, its kind and its place.</summary>
    public class BICustomiseSetting
    {
        public BusinessInsightsGroups Groups { get; set; }

        public BusinessInsightsType Type { get; set; }

        public int SortOrder { get; set; }
    }
}
