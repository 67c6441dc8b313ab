using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetails : UIObject<IEmployeePayrollDetails>
    {
        public UIEmployeePayrollDetails()
        {
        }

        public UIEmployeePayrollDetails(IEmployeePayrollDetails details) : base(details)
        {
        }

        public string PaySlipEmail
        {
            get { return BusinessObject.PaySlipEmail; }
            set { BusinessObject.PaySlipEmail = value; OnPropertyChanged(nameof(PaySlipEmail)); }
        }

        public PaySlipDeliveryOptions PaySlipDelivery
        {
            get { return BusinessObject.PaySlipDelivery; }
            set { BusinessObject.PaySlipDelivery = value; OnPropertyChanged(nameof(PaySlipDelivery)); }
        }

        public StpEmploymentBasis StpEmploymentBasis
        {
            get { return BusinessObject.StpEmploymentBasis; }
            set { BusinessObject.StpEmploymentBasis = value; OnPropertyChanged(nameof(StpEmploymentBasis)); }
        }

        public EmploymentCategory EmploymentCategory
        {
            get { return BusinessObject.EmploymentCategory; }
            set { BusinessObject.EmploymentCategory = value; OnPropertyChanged(nameof(EmploymentCategory)); }
        }
    }
}
