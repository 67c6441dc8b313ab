/*
 * Binds a superannuation fund's details for editing: description, product identifiers and names,
 * contact details, bank details, electronic service address and fund type. Every property writes
 * through to the wrapped ISuperannuationFund. The getter reads the entity; the setter stores the
 * value first and then raises a change notice for that property's own name, so handlers always
 * read the new value. The facade keeps no fields and checks no values, so empty or malformed text
 * reaches the entity unchanged.
 */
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

        /// <summary>
        /// SuperProductId, SuperProductName and SuperProductAbn are separate entity fields. Setting
        /// one neither changes nor notifies the others.
        /// </summary>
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
    

        /// <summary>
        /// The fund type is stored as given. Changing it neither clears nor notifies the product or
        /// bank fields.
        /// </summary>
        public SuperannuationFundType FundType
        {
            get { return BusinessObject.FundType; }
            set
            {
                BusinessObject.FundType = value;
                OnPropertyChanged(nameof(FundType));
            }
        }

        public string SuperProductName
        {
            get { return BusinessObject.SuperProductName; }
            set
            {
                BusinessObject.SuperProductName = value;
                OnPropertyChanged(nameof(SuperProductName));
            }
        }

        public string SuperProductAbn
        {
            get { return BusinessObject.SuperProductAbn; }
            set
            {
                BusinessObject.SuperProductAbn = value;
                OnPropertyChanged(nameof(SuperProductAbn));
            }
        }

        public string SuperFundIdentifier
        {
            get { return BusinessObject.SuperFundIdentifier; }
            set
            {
                BusinessObject.SuperFundIdentifier = value;
                OnPropertyChanged(nameof(SuperFundIdentifier));
            }
        }

        /// <summary>
        /// A change to this flag notifies only IsPaySuperFund, so views that show or hide other
        /// fields by it must watch this name.
        /// </summary>
        public bool IsPaySuperFund
        {
            get { return BusinessObject.IsPaySuperFund; }
            set
            {
                BusinessObject.IsPaySuperFund = value;
                OnPropertyChanged(nameof(IsPaySuperFund));
            }
        }

        /// <summary>
        /// BankNumber and AccountNumber are held as text, so leading zeros are kept. Nothing here
        /// checks their length.
        /// </summary>
        public string BankNumber
        {
            get { return BusinessObject.BankNumber; }
            set
            {
                BusinessObject.BankNumber = value;
                OnPropertyChanged(nameof(BankNumber));
            }
        }

        public string AccountNumber
        {
            get { return BusinessObject.AccountNumber; }
            set
            {
                BusinessObject.AccountNumber = value;
                OnPropertyChanged(nameof(AccountNumber));
            }
        }

        /// <summary>
        /// The electronic service address is stored as typed, with no format check in this facade.
        /// </summary>
        public string ElectronicServiceAddress
        {
            get { return BusinessObject.ElectronicServiceAddress; }
            set
            {
                BusinessObject.ElectronicServiceAddress = value;
                OnPropertyChanged(nameof(ElectronicServiceAddress));
            }
        }

        public string FundAddress
        {
            get { return BusinessObject.FundAddress; }
            set
            {
                BusinessObject.FundAddress = value;
                OnPropertyChanged(nameof(FundAddress));
            }
        }
    }
}
