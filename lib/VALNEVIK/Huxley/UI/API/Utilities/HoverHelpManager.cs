using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.API.Utilities
{
    /// <summary>The help shown when the pointer rests on a field.</summary>
    public static class HoverHelpManager
    {
        /// <summary>
        /// The Languages text "HoverHelp_Screen_Field" (for the region, then for any region); null
        /// (an empty text) when the field has none.
        /// </summary>
        public static HoverHelpEntry GetHoverHelp(string screen, string field, string region, string product)
        {
            var name = "HoverHelp_" + screen + "_" + field;
            var text = typeof(Languages).GetProperty(name + "_" + region) ?? typeof(Languages).GetProperty(name);
            return text == null ? null : new HoverHelpEntry((string)text.GetValue(null));
        }
    }
}
