/*
 * Lists a financial year's spend-money payments and bills from supplier cards for taxable payments
 * reporting, and saves changes to their reporting flags. Both methods use the same company file
 * database. The read builds summaries from cash payments and purchase events. The update finds
 * those same records by type and id, sets their flags, then saves once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Compliance;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Spend money paid to suppliers and supplier bills dated in the financial year (1 July to 30
    /// June), oldest first, and the changes to their taxable payments reporting flags.
    /// </summary>
    public class PresentationReportablePaymentsService : IPresentationReportablePaymentsService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationReportablePaymentsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IReportableTransactionsSummary> GetReportableTransactions(ReportableTransactionsFilterDTO filter)
        {
            // Year N covers 1 July of N−1 through 30 June of N. The end is 23:59:59, so
            // transactions timed during the last day still pass the inclusive upper bound.
            var from = new DateTime(filter.Year - 1, 7, 1);
            var to = new DateTime(filter.Year, 6, 30, 23, 59, 59);
            // Only cards typed as suppliers go in. The dictionary both filters the transactions
            // and supplies the name, so a transaction with no card or a non-supplier card never
            // appears.
            var suppliers = _database.Table<Card>().Where(c => c.Type == CardType.Supplier).ToDictionary(c => c.Id, c => c.Name);
            var payments = _database.Table<CashPayment>().Where(p => p.CardId != null && suppliers.ContainsKey(p.CardId.Value))
                .Select(p => new ReportableTransactionsSummary { Id = p.Id, TransactionType = ReportableTransactionType.SpendMoney, TaxablePaymentsReporting = p.TaxablePaymentsReporting, Date = p.DateOccurred, EventId = p.EventId, SupplierName = suppliers[p.CardId.Value], Amount = p.PaidAmount, Memo = p.Memo });
            var bills = _database.Table<PurchaseEvent>().Where(p => p.CardId != null && suppliers.ContainsKey(p.CardId.Value))
                .Select(p => new ReportableTransactionsSummary { Id = p.Id, TransactionType = ReportableTransactionType.Bill, TaxablePaymentsReporting = p.TaxablePaymentsReporting, Date = p.DateOccurred, EventId = p.EventId, SupplierName = suppliers[p.CardId.Value], Amount = p.TotalAmount, Memo = p.Memo });
            // Option All keeps every row. Reportable keeps flagged rows, and any other option
            // keeps unflagged ones. Rows on the same date are ordered by event id.
            return payments.Concat(bills)
                .Where(t => t.Date >= from && t.Date <= to)
                .Where(t => filter.Option == ReportableTransactionOptions.All || t.TaxablePaymentsReporting == (filter.Option == ReportableTransactionOptions.Reportable))
                .OrderBy(t => t.Date).ThenBy(t => t.EventId)
                .ToList();
        }

        /// <summary>
        /// Each entry is matched by id on the table its type selects: SpendMoney on cash payments,
        /// every other type on purchase events. Ids with no record are skipped, and a repeated id
        /// ends with the last entry's flag.
        /// </summary>
        public void UpdateReportablePayments(IEnumerable<IReportablePaymentDTO> payments)
        {
            foreach (var payment in payments)
            {
                if (payment.TransactionType == ReportableTransactionType.SpendMoney)
                {
                    var record = _database.Table<CashPayment>().FirstOrDefault(p => p.Id == payment.Id);
                    if (record != null)
                    {
                        record.TaxablePaymentsReporting = payment.TaxablePaymentsReporting;
                    }
                }
                else
                {
                    var record = _database.Table<PurchaseEvent>().FirstOrDefault(p => p.Id == payment.Id);
                    if (record != null)
                    {
                        record.TaxablePaymentsReporting = payment.TaxablePaymentsReporting;
                    }
                }
            }
            // Save runs once, after every flag has been set, even when the list is empty.
            _database.Save();
        }
    }
}
