using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive
{
    public class UISuperannuationFund : UIEntity<ISuperannuationFund>
    {
        public UISuperannuationFund()
        {
        }

        public UISuperannuationFund(ISuperannuationFund superannuationFund) : base(superannuationFund)
        {
        }

        public string Description
        {
            get { return BusinessObject.Description; }
            set
            {
                BusinessObject.Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public string SuperProductId
        {
            get { return BusinessObject.SuperProductId; }
            set
            {
                BusinessObject.SuperProductId = value;
                OnPropertyChanged(nameof(SuperProductId));
            }
        }

        public string ContactPhoneNumber
        {
            get { return BusinessObject.ContactPhoneNumber; }
            set
            {
                BusinessObject.ContactPhoneNumber = value;
                OnPropertyChanged(nameof(ContactPhoneNumber));
            }
        }

        public string Website
        {
            get { return BusinessObject.Website; }
            set
            {
                BusinessObject.Website = value;
                OnPropertyChanged(nameof(Website));
            }
        }

        public string EmployerMembershipNumber
        {
            get { return BusinessObject.EmployerMembershipNumber; }
            set
            {
                BusinessObject.EmployerMembershipNumber = value;
                OnPropertyChanged(nameof(EmployerMembershipNumber));
            }
        }
    }
}
