/*
 * Read-only facade over an aged analysis. Each period total is read with the null-conditional
 * operator and falls back to zero through ??, so a facade holding no analysis entity can still be
 * bound.
 */
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>The four ageing period totals; all zero before anything is loaded.</summary>
    public class UIAgedAnalysis : UIObject<IAgedAnalysis>
    {
        public UIAgedAnalysis()
        {
        }

        public UIAgedAnalysis(IAgedAnalysis analysis) : base(analysis)
        {
        }

        public decimal Period1Total => BusinessObject?.Period1Total ?? 0;

        public decimal Period2Total => BusinessObject?.Period2Total ?? 0;

        public decimal Period3Total => BusinessObject?.Period3Total ?? 0;

        public decimal Period4Total => BusinessObject?.Period4Total ?? 0;
    }
}
