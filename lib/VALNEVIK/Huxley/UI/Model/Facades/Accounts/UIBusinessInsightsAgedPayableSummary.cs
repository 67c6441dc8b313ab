/*
 * Read-only view of one aged payable bucket. Every property reads the wrapped business object
 * directly. The class also implements IBusinessInsightsAgedPayableSummary itself, so the wrapper
 * can be passed wherever that interface is expected.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsAgedPayableSummary : UIObject<IBusinessInsightsAgedPayableSummary>, IBusinessInsightsAgedPayableSummary
    {
        public UIBusinessInsightsAgedPayableSummary()
        {
        }

        public UIBusinessInsightsAgedPayableSummary(IBusinessInsightsAgedPayableSummary summary) : base(summary)
        {
        }

        public string Description => BusinessObject.Description;

        public string Period => BusinessObject.Period;

        public decimal Amount => BusinessObject.Amount;
    }
}
