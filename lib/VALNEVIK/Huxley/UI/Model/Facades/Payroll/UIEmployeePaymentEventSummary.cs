using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UIEmployeePaymentEventSummary : UIObject<IEmployeePaymentEventSummary>
    {
        public UIEmployeePaymentEventSummary()
        {
        }

        public UIEmployeePaymentEventSummary(IEmployeePaymentEventSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string EventId => BusinessObject.EventId;
    }
}
