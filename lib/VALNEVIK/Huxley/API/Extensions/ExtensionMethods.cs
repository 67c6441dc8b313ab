/*
 * Keeps a lookup from each e-mailed document kind to the name shown for it in the sent e-mail log
 * filter. The names follow the map rather than the member names: EmailResourceType.Quote shows as
 * "Purchase quote" while CustomerQuote shows as "Sales quote". A kind absent from the map makes
 * the indexer throw KeyNotFoundException, so TryGetValue is the lookup that tolerates unlisted
 * kinds.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Notification;

namespace VALNEVIK.Huxley.API.Extensions
{
    /// <summary>
    /// The class holds no extension methods, only this shared name map.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>The kinds of e-mailed document the sent e-mail log can be filtered by, with their names.</summary>
        public static readonly IDictionary<EmailResourceType, string> EmailResourceTypeDict = new Dictionary<EmailResourceType, string>
        {
            { EmailResourceType.Invoice, "Invoice" },
            { EmailResourceType.SalesInvoice, "Sales invoice" },
            { EmailResourceType.CustomerOrder, "Sales order" },
            { EmailResourceType.CustomerQuote, "Sales quote" },
            { EmailResourceType.Quote, "Purchase quote" },
            { EmailResourceType.Sales_Order, "Order" },
            { EmailResourceType.Statement, "Statement" },
            { EmailResourceType.PurchaseOrder, "Purchase order" },
            { EmailResourceType.Purchase, "Purchase" },
            { EmailResourceType.PurchaseReturn, "Supplier debit" },
            { EmailResourceType.Payslip, "Pay slip" },
            { EmailResourceType.Remittance_Advice, "Remittance advice" },
            { EmailResourceType.Timesheets_Proapprover, "Timesheet approval" },
            { EmailResourceType.ExpenseClaims_Proapprover, "Expense claim approval" }
        };
    }
}
