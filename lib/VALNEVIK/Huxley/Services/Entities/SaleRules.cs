using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Numbers, totals and checks that quotes, orders and invoices share. An item line's amount
    /// is its quantity times its unit price less its discount; each line's tax comes from its tax code's rate, taken
    /// out of the amount when the sale is tax inclusive and added to it otherwise.
    /// </summary>
    public static class SaleRules
    {
        /// <summary>The next number a new sale of that kind takes, as set on the sales numbering screen: the invoices' number is shared by all unless numbering is separate.</summary>
        public static string NextNumber(CompanyFileDatabase database, IdentifierSequenceEventType type)
        {
            return Sequence(database, type).DisplayID;
        }

        /// <summary>A sale saved under the next number moves it on: the digits at its end counted up, keeping their width.</summary>
        public static void MoveNumberOn(CompanyFileDatabase database, Sale sale)
        {
            var sequence = Sequence(database, TypeOf(sale));
            if (sale.InvoiceNumber == sequence.DisplayID)
            {
                sequence.DisplayID = CountUp(sequence.DisplayID);
            }
        }

        /// <summary>
        /// Miscellaneous sales are numbered apart from the others: the number after the last
        /// miscellaneous sale of the kind stored, starting at M0000001.
        /// </summary>
        public static string NextMiscNumber(IEnumerable<Sale> stored)
        {
            var last = stored.Where(s => s.LayoutType == LayoutType.Miscellaneous && !string.IsNullOrEmpty(s.InvoiceNumber)).OrderByDescending(s => s.Id).Select(s => s.InvoiceNumber).FirstOrDefault();
            return last == null ? "M0000001" : CountUp(last);
        }

        /// <summary>A new line of that kind, dated today; a freight line is credited to the linked freight income account.</summary>
        public static SaleLine NewLine(CompanyFileDatabase database, EnterSalesLineTypes type)
        {
            return new SaleLine
            {
                LineType = type,
                Date = type == EnterSalesLineTypes.Normal ? DateTime.Today : (DateTime?)null,
                AccountId = type == EnterSalesLineTypes.Freight ? database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.Freight)?.AccountId : null
            };
        }

        /// <summary>Marks the stored sales of those ids as to be printed, e-mailed or neither.</summary>
        public static void SetDocumentAction(IEnumerable<Sale> stored, IEnumerable<int> ids, DocumentAction action)
        {
            foreach (var sale in stored.Where(s => ids.Contains(s.Id)))
            {
                sale.InvoiceDelivery = action;
            }
        }

        /// <summary>What the sale is for from its lines as entered, tax included.</summary>
        public static decimal Total(Sale sale)
        {
            return sale.Lines == null ? sale.TotalAmount : sale.Lines.Sum(l => l.Amount) + (sale.IsTaxInclusive ? 0 : sale.Lines.Sum(l => l.TaxAmount));
        }

        private static string CountUp(string text)
        {
            var number = text.ToCharArray();
            var i = number.Length - 1;
            while (i >= 0 && number[i] == '9')
            {
                number[i--] = '0';
            }
            if (i >= 0 && char.IsDigit(number[i]))
            {
                number[i]++;
                return new string(number);
            }
            return new string(number).Insert(i + 1, "1");
        }

        private static IdentifierSequenceEventType TypeOf(Sale sale)
        {
            return sale is SaleOrder ? IdentifierSequenceEventType.SalesOrder : sale is SaleQuote ? IdentifierSequenceEventType.SalesQuote : IdentifierSequenceEventType.SalesInvoice;
        }

        private static SalesSequence Sequence(CompanyFileDatabase database, IdentifierSequenceEventType type)
        {
            var settings = database.Single<CompanySettings>();
            return settings.SalesSequences.First(s => s.Type == (settings.UseSeparateSalesNumbering ? type : IdentifierSequenceEventType.SalesInvoice));
        }

        public static void Prepare(CompanyFileDatabase database, Sale sale, IEnumerable<Sale> stored)
        {
            if (string.IsNullOrWhiteSpace(sale.InvoiceNumber))
            {
                sale.InvoiceNumber = sale.LayoutType == LayoutType.Miscellaneous ? NextMiscNumber(stored) : NextNumber(database, TypeOf(sale));
            }
            if (sale.Uid == Guid.Empty)
            {
                sale.Uid = Guid.NewGuid();
            }
            if (sale.DueDate == default(DateTime))
            {
                sale.DueDate = sale.DateOccurred;
            }
            sale.Lines = sale.Lines ?? new List<SaleLine>();
            if ((sale as SaleEvent)?.IsHistorical == true)
            {
                return;
            }
            sale.Properties["Layout"] = new PropertyObject((int)sale.LayoutType);
            var taxCodes = database.Table<TaxCode>();
            foreach (var line in sale.Lines.Where(l => l.Id == 0))
            {
                line.Id = sale.Lines.Max(l => l.Id) + 1;
            }
            foreach (var line in sale.Lines)
            {
                if (line.Quantity != 0 && line.UnitPrice != 0)
                {
                    line.Amount = Math.Round(line.Quantity * line.UnitPrice * (1 - line.Discount / 100), 2);
                }
                var rate = taxCodes.FirstOrDefault(t => t.Id == line.TaxCodeId)?.Rate ?? 0;
                line.TaxAmount = Math.Round(sale.IsTaxInclusive ? line.Amount * rate / (100 + rate) : line.Amount * rate / 100, 2);
            }
            sale.TaxTotal = sale.Lines.Sum(l => l.TaxAmount);
            sale.Subtotal = sale.Lines.Sum(l => l.Amount);
            sale.TotalAmount = sale.IsTaxInclusive ? sale.Subtotal : sale.Subtotal + sale.TaxTotal;
        }

        public static IEnumerable<IValidationResult> Check(CompanyFileDatabase database, Sale sale, IEnumerable<Sale> stored)
        {
            if (database.Table<Card>().FirstOrDefault(c => c.Id == sale.CardId && c.Type == CardType.Customer) == null)
            {
                yield return new ValidationResult(Severity.Error, "CardId", "Choose a customer.");
            }
            if (sale.DateOccurred == default(DateTime))
            {
                yield return new ValidationResult(Severity.Error, "DateOccurred", "Enter the date of the sale.");
            }
            if ((sale as SaleEvent)?.IsHistorical == true)
            {
                if (sale.TotalAmount == 0)
                {
                    yield return new ValidationResult(Severity.Error, "TotalAmount", "Enter the amount of the sale.");
                }
                if (sale.DateOccurred.Date >= database.Single<CompanySettings>().ConvertDate.Date)
                {
                    yield return new ValidationResult(Severity.Error, "DateOccurred", "A historical sale is dated before the conversion date.");
                }
            }
            else if (sale.Lines == null || !sale.Lines.Any(l => l.Amount != 0))
            {
                yield return new ValidationResult(Severity.Error, "Lines", "Enter at least one line with an amount.");
            }
            var customer = database.Table<Card>().FirstOrDefault(c => c.Id == sale.CardId)?.SellingDetails;
            var total = Total(sale);
            if (sale is SaleEvent && total > 0 && customer != null)
            {
                var settings = database.Single<CompanySettings>();
                var owed = database.Table<SaleEvent>().Where(s => s.CardId == sale.CardId && s.Id != sale.Id).Sum(s => s.BalanceDue) + total - sale.AmountPaid;
                if (customer.IsOnHold)
                {
                    yield return new ValidationResult(Severity.Error, "CardId", "The customer is on credit hold.");
                }
                else if (settings.UseCreditLimitWarning && customer.CreditLimit > 0 && owed > customer.CreditLimit && settings.LimitCreditType != PreferencesIfCreditLimitExceededOnSaleAction.None)
                {
                    yield return new ValidationResult(settings.LimitCreditType == PreferencesIfCreditLimitExceededOnSaleAction.NeverAllow ? Severity.Error : Severity.Warning, "CardId",
                        string.Format("The customer would owe {0:N2}, over their credit limit of {1:N2}.", owed, customer.CreditLimit));
                }
            }
            if (stored.Any(s => s.Id != sale.Id && s.InvoiceNumber == sale.InvoiceNumber))
            {
                yield return new ValidationResult(Severity.Warning, "InvoiceNumber", "This number is already used.");
            }
        }
    }
}
