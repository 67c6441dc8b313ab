/*
 * Editable facade over the taxable payment settings. Each property writes straight into the
 * wrapped settings object and then raises a change notification, so the business object always
 * holds what the screen shows. InitializeFromCompanyRecord fills the payer and contact fields from
 * the company record through those same setters.
 */
using VALNEVIK.Huxley.Presentation.API.Reporting.ContractorPayments;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Purchases
{
    public class UITaxablePaymentSettings : UIObject<ITaxablePaymentSettings>
    {
        public UITaxablePaymentSettings()
        {
        }

        public UITaxablePaymentSettings(ITaxablePaymentSettings settings) : base(settings)
        {
        }

        public int FinancialYear
        {
            get { return BusinessObject.FinancialYear; }
            // The value is written through before the notification is raised, so handlers that
            // read the property see the new value.
            set { BusinessObject.FinancialYear = value; OnPropertyChanged(nameof(FinancialYear)); }
        }

        public string PayerABN
        {
            get { return BusinessObject.PayerABN; }
            set { BusinessObject.PayerABN = value; OnPropertyChanged(nameof(PayerABN)); }
        }

        public string PayerName
        {
            get { return BusinessObject.PayerName; }
            set { BusinessObject.PayerName = value; OnPropertyChanged(nameof(PayerName)); }
        }

        public string PayerAddress
        {
            get { return BusinessObject.PayerAddress; }
            set { BusinessObject.PayerAddress = value; OnPropertyChanged(nameof(PayerAddress)); }
        }

        public string ContactPhone
        {
            get { return BusinessObject.ContactPhone; }
            set { BusinessObject.ContactPhone = value; OnPropertyChanged(nameof(ContactPhone)); }
        }

        public string ContactEmail
        {
            get { return BusinessObject.ContactEmail; }
            set { BusinessObject.ContactEmail = value; OnPropertyChanged(nameof(ContactEmail)); }
        }

        /// <summary>Fills the payer's details from the company's own record.</summary>
        public void InitializeFromCompanyRecord()
        {
            // Each value goes through its setter, so all five fields raise their own notification.
            // Any value already entered is overwritten, even by an empty or null company field,
            // and FinancialYear is left as it is.
            var company = Context.Company;
            PayerABN = company.ABN;
            PayerName = company.CompanyName;
            PayerAddress = company.Address;
            ContactPhone = company.Phone;
            ContactEmail = company.Email;
        }
    }
}
