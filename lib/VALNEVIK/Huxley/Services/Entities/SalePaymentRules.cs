using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Money or credit applied to a customer's invoices and orders: each application is added to
    /// (or, with sign -1, taken off) what has been paid on the sale, which lowers its balance due.
    /// </summary>
    public static class SalePaymentRules
    {
        public static void Apply(CompanyFileDatabase database, int? saleEventId, int? saleOrderId, decimal amount, int sign)
        {
            Sale sale = saleEventId.HasValue
                ? (Sale)database.Table<SaleEvent>().FirstOrDefault(s => s.Id == saleEventId.Value)
                : database.Table<SaleOrder>().FirstOrDefault(s => s.Id == saleOrderId);
            if (sale != null)
            {
                sale.AmountPaid += sign * amount;
            }
        }

        /// <summary>
        /// An error when the invoice would be paid more than its total, or less than nothing
        /// (undoing more than was paid), once what this transaction applied before is taken off.
        /// </summary>
        public static IEnumerable<IValidationResult> Check(CompanyFileDatabase database, int saleEventId, decimal amount, decimal appliedBefore)
        {
            var sale = database.Table<SaleEvent>().FirstOrDefault(s => s.Id == saleEventId);
            var paid = sale == null ? 0 : sale.AmountPaid - appliedBefore + amount;
            if (sale == null)
            {
                yield return new ValidationResult(Severity.Error, "Lines", "The invoice no longer exists.");
            }
            else if (sale.TotalAmount > 0 && (paid > sale.TotalAmount || paid < 0))
            {
                yield return new ValidationResult(Severity.Error, "Lines", string.Format("More is applied to invoice {0} than its balance due of {1:N2}.", sale.InvoiceNumber, sale.BalanceDue + appliedBefore));
            }
        }
    }
}
