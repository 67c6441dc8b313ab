/*
 * Builds the activity statement export as ASCII text and writes it to the caller's stream in one
 * Write at the end, leaving the stream open. GetFormSelectionChoices offers form numbers for the
 * options. CreateBASLinkFile takes one of them and a date range that defaults to the financial
 * year, then totals the non-historical sales and purchases month by month, with Share cutting each
 * to its paid part and Figure formatting each total.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.BASLink;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The activity statement file: a header naming the form and the options, then one line a month with
    /// total sales (G1), GST on sales (1A), total purchases (G11) and GST on purchases (1B).
    /// </summary>
    public class BASLinkService : IBASLinkService
    {
        private readonly CompanyFileDatabase _database;

        public BASLinkService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public int[] GetFormSelectionChoices(IBASLinkOptions options)
        {
            // The GST option is tested before the reporting frequency, so an instalment option
            // decides the pair whatever the frequency; options that match no branch give an empty
            // array.
            if (options.GSTOption == BASGSTOption.InstalmentBasePaymentOption2)
                return new[] { 1, 2 };
            if (options.GSTOption == BASGSTOption.InstalmentBasePaymentOption)
                return new[] { 3, 4 };
            if (options.GSTReportingFreq == BASGSTReportinFreq.None)
                return options.PAYGInstallmentRepFreq == BASPAYGInstallmentRepFreq.Annual ? new[] { 5, 6 } : new[] { 7, 8 };
            return new int[0];
        }

        public void CreateBASLinkFile(IBASLinkOptions options, int selectedFormId, DateTime? dateFrom, Stream output, DateTime? dateTo)
        {
            var settings = _database.Single<CompanySettings>();
            var from = dateFrom ?? settings.StartOfFinancialYear;
            // With no end given, the range ends on the day before the start date one year later.
            var to = dateTo ?? settings.StartOfFinancialYear.AddYears(1).AddDays(-1);
            // A purge date on or after the start of the range throws before anything is written to
            // the stream.
            if (settings.PurgeDate.HasValue && settings.PurgeDate.Value >= from)
            {
                throw new HuxleyValidationException(new[] { new ValidationResult(Severity.Error, null, "Transactions of this period were purged.", ValidationCode.BASLinkPreConversionPurgeOfFinancial) });
            }

            var cash = options.GSTAccountingBasis == BASAccountingBasis.Cash;
            var sales = _database.Table<SaleEvent>().Where(s => !s.IsHistorical).ToList();
            var purchases = _database.Table<PurchaseEvent>().Where(p => !p.IsHistorical).ToList();
            var text = new StringBuilder();
            text.AppendLine(string.Join(",", "BASLINK", selectedFormId, options.GSTReportingFreq, options.GSTAccountingBasis, options.GSTOption,
                options.GSTCalcMethod, options.PAYGInstallmentRepFreq, options.PAYGInstalmentOption, options.PAYGWithholdingFreq));
            // Months run from the first day of the start month. Each month's events are also held
            // to the from–to range, so a range that starts mid-month counts only the days inside
            // it.
            for (var month = new DateTime(from.Year, from.Month, 1); month <= to; month = month.AddMonths(1))
            {
                var end = month.AddMonths(1);
                var monthSales = sales.Where(s => s.DateOccurred >= month && s.DateOccurred < end && s.DateOccurred >= from && s.DateOccurred <= to).ToList();
                var monthPurchases = purchases.Where(p => p.DateOccurred >= month && p.DateOccurred < end && p.DateOccurred >= from && p.DateOccurred <= to).ToList();
                text.AppendLine(string.Join(",", month.ToString("yyyy-MM", CultureInfo.InvariantCulture),
                    Figure(monthSales.Sum(s => Share(cash, s.TotalAmount, s.AmountPaid) * s.TotalAmount)),
                    Figure(monthSales.Sum(s => Share(cash, s.TotalAmount, s.AmountPaid) * s.TaxTotal)),
                    Figure(monthPurchases.Sum(p => Share(cash, p.TotalAmount, p.AmountPaid) * p.TotalAmount)),
                    Figure(monthPurchases.Sum(p => Share(cash, p.TotalAmount, p.AmountPaid) * p.TaxTotal))));
            }
            var bytes = Encoding.ASCII.GetBytes(text.ToString());
            output.Write(bytes, 0, bytes.Length);
        }

        /// <summary>On the cash basis only the paid part of a transaction is reported.</summary>
        private static decimal Share(bool cash, decimal total, decimal paid)
        {
            // On the cash basis a sale totalling 110 with 55 paid gives 0.5, reporting 55.00 of
            // sales and half its tax. A zero total gives 0 instead of dividing by zero.
            return !cash ? 1 : total == 0 ? 0 : paid / total;
        }

        private static string Figure(decimal amount)
        {
            // Math.Round here rounds halves to even, so 2.345 gives 2.34; the invariant culture
            // keeps a point as the decimal separator.
            return Math.Round(amount, 2).ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
