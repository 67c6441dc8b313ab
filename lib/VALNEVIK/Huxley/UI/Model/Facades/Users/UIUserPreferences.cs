/*
 * Binds the user preference screen to an IUserPreferences. The editable options write into it and
 * then raise PropertyChanged. The customer and supplier payment options at the end are read-only
 * pass-throughs. OpenWithToDoList differs from the rest: it has a value only when the business
 * object is a CompanySettings, and otherwise reads false, including when the business object is
 * null.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Users
{
    /// <summary>The user's search preferences on the preferences screen.</summary>
    public class UIUserPreferences : UIObject<IUserPreferences>, IUIUserPreferences
    {
        public UIUserPreferences()
        {
        }

        public UIUserPreferences(IUserPreferences preferences) : base(preferences)
        {
        }

        /// <summary>
        /// Each setter writes before notifying, so a listener reading the property sees the new
        /// value.
        /// </summary>
        public bool SearchAccountsByName
        {
            get { return BusinessObject.SearchAccountsByName; }
            set
            {
                BusinessObject.SearchAccountsByName = value;
                OnPropertyChanged(nameof(SearchAccountsByName));
            }
        }

        public bool SearchCustomersById
        {
            get { return BusinessObject.SearchCustomersById; }
            set
            {
                BusinessObject.SearchCustomersById = value;
                OnPropertyChanged(nameof(SearchCustomersById));
            }
        }

        public bool IncludeItemsonTimeBillingInvoices
        {
            get { return BusinessObject.IncludeItemsonTimeBillingInvoices; }
            set
            {
                BusinessObject.IncludeItemsonTimeBillingInvoices = value;
                OnPropertyChanged(nameof(IncludeItemsonTimeBillingInvoices));
            }
        }

        public bool SearchItemsByName
        {
            get { return BusinessObject.SearchItemsByName; }
            set
            {
                BusinessObject.SearchItemsByName = value;
                OnPropertyChanged(nameof(SearchItemsByName));
            }
        }
    

        public bool UseBillingUnitForActivitySlips
        {
            get { return BusinessObject.UseBillingUnitForActivitySlips; }
            set
            {
                BusinessObject.UseBillingUnitForActivitySlips = value;
                OnPropertyChanged(nameof(UseBillingUnitForActivitySlips));
            }
        }

        /// <summary>
        /// The rounding flag and the two ints below are independent values. Setting one changes
        /// none of the others, and the ints are stored with no range check.
        /// </summary>
        public bool RoundTimerCalculatedTime
        {
            get { return BusinessObject.RoundTimerCalculatedTime; }
            set
            {
                BusinessObject.RoundTimerCalculatedTime = value;
                OnPropertyChanged(nameof(RoundTimerCalculatedTime));
            }
        }

        /// <summary>
        /// Stored as a raw int; the meaning of each value is left to the code that reads it.
        /// </summary>
        public int RoundTimerCalculatedTimeAction
        {
            get { return BusinessObject.RoundTimerCalculatedTimeAction; }
            set
            {
                BusinessObject.RoundTimerCalculatedTimeAction = value;
                OnPropertyChanged(nameof(RoundTimerCalculatedTimeAction));
            }
        }

        public int RoundTimerCalculatedTimeIncrements
        {
            get { return BusinessObject.RoundTimerCalculatedTimeIncrements; }
            set
            {
                BusinessObject.RoundTimerCalculatedTimeIncrements = value;
                OnPropertyChanged(nameof(RoundTimerCalculatedTimeIncrements));
            }
        }

        public bool PromptForDataBackupOnClose
        {
            get { return BusinessObject.PromptForDataBackupOnClose; }
            set
            {
                BusinessObject.PromptForDataBackupOnClose = value;
                OnPropertyChanged(nameof(PromptForDataBackupOnClose));
            }
        }

        public bool DefaultChequeAlreadyPrinted
        {
            get { return BusinessObject.DefaultChequeAlreadyPrinted; }
            set
            {
                BusinessObject.DefaultChequeAlreadyPrinted = value;
                OnPropertyChanged(nameof(DefaultChequeAlreadyPrinted));
            }
        }

        /// <summary>
        /// Read-only and not taken from IUserPreferences. The cast makes the value depend on the
        /// concrete business object, and any other type gives false.
        /// </summary>
        public bool OpenWithToDoList => (BusinessObject as UI.Model.Context.CompanySettings)?.OpenWithToDoList ?? false;

        public bool PromptForOldTaxTables
        {
            get { return BusinessObject.PromptForOldTaxTables; }
            set
            {
                BusinessObject.PromptForOldTaxTables = value;
                OnPropertyChanged(nameof(PromptForOldTaxTables));
            }
        }
    
        /// <summary>
        /// This group has no setters, so the screen can show these options but cannot change them
        /// through this wrapper.
        /// </summary>
        public bool ApplyCustomerPaymentsToOldestInvoice => BusinessObject.ApplyCustomerPaymentsToOldestInvoice;

        public bool ShowCustomerPurchaseNumber => BusinessObject.ShowCustomerPurchaseNumber;

        public bool WarnIfCustomerHasOutstandingCredit => BusinessObject.WarnIfCustomerHasOutstandingCredit;

        public bool WarnIfSupplierOwesMe => BusinessObject.WarnIfSupplierOwesMe;

        public bool ApplyPaymentsToOldestBill => BusinessObject.ApplyPaymentsToOldestBill;

        public bool ShowSupplierInvoiceNumberInPayments => BusinessObject.ShowSupplierInvoiceNumberInPayments;
    }
}
