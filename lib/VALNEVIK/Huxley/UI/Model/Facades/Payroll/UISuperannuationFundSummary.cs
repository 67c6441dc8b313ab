/*
 * Read-only view of a superannuation fund summary for the UI. Its id, description and employer
 * membership number are read straight from the wrapped object on every access.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UISuperannuationFundSummary : UIObject<ISuperannuationFundSummary>
    {
        public UISuperannuationFundSummary()
        {
        }

        public UISuperannuationFundSummary(ISuperannuationFundSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string Description => BusinessObject.Description;

        public string EmployerMembershipNumber => BusinessObject.EmployerMembershipNumber;
    }
}
