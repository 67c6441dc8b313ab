/*
 * Reads a supplier's buying and payment details for use on a payment. Each member gives null when
 * the details part it reads from is absent. Banking details are copied into a small private
 * summary type.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>What a payment takes from the supplier card it is made to: its expense account, memo, taxable payments flag and bank statement text.</summary>
    public class UICardExtras
    {
        private readonly ISupplier _supplier;

        /// <summary>
        /// The supplier is stored as given and read again on every member access, so later edits to
        /// it show through. A null supplier makes every member throw.
        /// </summary>
        public UICardExtras(ISupplier supplier)
        {
            _supplier = supplier;
        }

        public int? ExpenseAccountId => _supplier.BuyingDetails?.ExpenseAccountId;

        public string Memo => _supplier.BuyingDetails?.Memo;

        public bool? TaxablePaymentsReporting => _supplier.BuyingDetails?.TaxablePaymentsReporting;

        /// <summary>
        /// A new summary is built on each read, copying the three detail strings at that moment.
        /// The result is null when the payment details or their bank details are missing.
        /// </summary>
        public IBankingDetailsSummary BankingDetails => _supplier.PaymentDetails?.BankDetails == null ? null : new BankingDetailsSummary(_supplier.PaymentDetails.BankDetails);

        private class BankingDetailsSummary : IBankingDetailsSummary
        {
            public BankingDetailsSummary(VALNEVIK.Huxley.API.ValueObjects.IBankingDetails details)
            {
                Detail1 = details.Detail1;
                Detail2 = details.Detail2;
                Detail3 = details.Detail3;
            }

            public string Detail1 { get; }
            public string Detail2 { get; }
            public string Detail3 { get; }
        }
    }
}
