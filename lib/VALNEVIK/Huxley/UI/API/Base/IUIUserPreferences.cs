using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUIUserPreferences
    {
        bool SearchAccountsByName { get; }
        bool SearchCustomersById { get; }
        bool SearchItemsByName { get; }
        bool PromptForDataBackupOnClose { get; set; }
        bool DefaultChequeAlreadyPrinted { get; }
        bool ApplyCustomerPaymentsToOldestInvoice { get; }
        bool ShowCustomerPurchaseNumber { get; }
        bool WarnIfCustomerHasOutstandingCredit { get; }
        bool ApplyPaymentsToOldestBill { get; }
        bool ShowSupplierInvoiceNumberInPayments { get; }
    }
}
