using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.ReadRepositories;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.Reporting.ContractorPayments;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The taxable payments annual report file: a line of the software and the payer with the
    /// financial year, then a line for each supplier paid in that year (1 July to 30 June) by spend
    /// money or bills marked as reported, with the supplier's ABN, name and address, the gross
    /// amount paid and the GST in it, and a closing line with the number of suppliers. Fields are
    /// comma separated and quoted.
    /// </summary>
    public class ContractorPaymentsService : IContractorPaymentsService
    {
        private readonly CompanyFileDatabase _database;

        public ContractorPaymentsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public string GenerateATOFileContent(string softwareIdentifier, ITaxablePaymentSettings settings)
        {
            var from = new DateTime(settings.FinancialYear - 1, 7, 1);
            var to = new DateTime(settings.FinancialYear, 6, 30, 23, 59, 59);
            var paid = new List<Tuple<int, decimal, decimal>>();
            foreach (var payment in _database.Table<CashPayment>().Where(p => p.TaxablePaymentsReporting && p.CardId != null && p.DateOccurred >= from && p.DateOccurred <= to))
            {
                var gst = payment.Lines.OfType<CashPaymentLine>().Sum(l => CashEventRules.Tax(_database, l.TaxCodeId, l.Amount, payment.IsTaxInclusive));
                paid.Add(Tuple.Create(payment.CardId.Value, payment.PaidAmount, gst));
            }
            foreach (var bill in _database.Table<PurchaseEvent>().Where(p => p.TaxablePaymentsReporting && p.CardId != null && p.DateOccurred >= from && p.DateOccurred <= to))
            {
                paid.Add(Tuple.Create(bill.CardId.Value, bill.TotalAmount, bill.TaxTotal));
            }

            var text = new StringBuilder();
            text.AppendLine(Line("PAYER", softwareIdentifier, settings.FinancialYear.ToString(CultureInfo.InvariantCulture), settings.PayerABN, settings.PayerName, settings.PayerAddress, settings.ContactPhone, settings.ContactEmail));
            var cards = _database.Table<Card>();
            var payees = paid.GroupBy(p => p.Item1).OrderBy(g => cards.FirstOrDefault(c => c.Id == g.Key)?.Name).ToList();
            foreach (var payee in payees)
            {
                var card = cards.FirstOrDefault(c => c.Id == payee.Key);
                IAddress address = null;
                card?.Addresses?.TryGetValue(1, out address);
                text.AppendLine(Line("PAYEE", card?.Abn, card?.Name, address == null ? null : string.Join(" ", new[] { address.Street, address.City, address.State, address.PostalCode }.Where(s => !string.IsNullOrEmpty(s))), Money(payee.Sum(p => p.Item2)), Money(payee.Sum(p => p.Item3))));
            }
            text.AppendLine(Line("TOTAL", payees.Count.ToString(CultureInfo.InvariantCulture)));
            return text.ToString();
        }

        private static string Money(decimal amount)
        {
            return amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string Line(params string[] fields)
        {
            return string.Join(",", fields.Select(f => "\"" + (f ?? string.Empty).Replace("\"", "\"\"") + "\""));
        }
    }
}
