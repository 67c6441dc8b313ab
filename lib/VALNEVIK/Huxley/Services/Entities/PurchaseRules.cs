/*
 * Holds the steps that the quote, order and bill services call around a save. NextNumber gives the
 * next purchase number. Prepare fills blank fields and works out line numbers, amounts, tax and
 * totals. Check returns validation results. Check tests the line amounts and the number that
 * Prepare fills, so Prepare comes first. A historical bill skips the line work in Prepare and is
 * checked on its entered total instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Numbers, totals and checks that purchase quotes, orders and bills share. An item line's
    /// amount is its quantity times its unit price; each line's tax comes from its tax code's rate,
    /// taken out of the amount when the purchase is tax inclusive and added to it otherwise.
    /// </summary>
    public static class PurchaseRules
    {
        public static string NextNumber(IEnumerable<Purchase> purchases)
        {
            // Only numbers made wholly of digits count: from 00000041, A12 and a blank, the
            // highest is 41, giving 00000042. With none, it gives 00000001. A number with more
            // digits than a long holds makes long.Parse throw.
            var numbers = purchases.Select(p => p.PurchaseNumber ?? string.Empty)
                .Where(n => n.Length > 0 && n.All(char.IsDigit))
                .Select(long.Parse);
            return (numbers.DefaultIfEmpty(0).Max() + 1).ToString("D8");
        }

        public static void Prepare(CompanyFileDatabase database, Purchase purchase, IEnumerable<Purchase> stored)
        {
            if (string.IsNullOrWhiteSpace(purchase.PurchaseNumber))
            {
                purchase.PurchaseNumber = NextNumber(stored);
            }
            if (purchase.Uid == Guid.Empty)
            {
                purchase.Uid = Guid.NewGuid();
            }
            if (purchase.DueDate == default(DateTime))
            {
                purchase.DueDate = purchase.DateOccurred;
            }
            // A null line list becomes empty, so the sums below give zero.
            purchase.Lines = purchase.Lines ?? new List<PurchaseLine>();
            if (IsHistorical(purchase))
            {
                return;
            }
            // A service layout becomes an item layout when any line names an item; other layouts
            // are kept as they are.
            purchase.Properties["Layout"] = new PropertyObject((int)(purchase.Lines.Any(l => l.ItemId.HasValue) && purchase.LayoutType == LayoutType.Service ? LayoutType.Item : purchase.LayoutType));
            var taxCodes = database.Table<TaxCode>();
            var number = 1;
            foreach (var line in purchase.Lines)
            {
                line.LineNumber = number++;
                if (line.Id == 0)
                {
                    // A new line takes one more than the highest Id so far: with Ids 3, 0 and 0,
                    // the first new line gets 4 and the next gets 5.
                    line.Id = purchase.Lines.Max(l => l.Id) + 1;
                }
                if (line.LineType == EnterPurchasesLineTypes.Header || line.LineType == EnterPurchasesLineTypes.SubTotal)
                {
                    line.Amount = 0;
                }
                else if (line.Quantity != 0 && line.UnitPrice != 0)
                {
                    // Discount is a percentage: 3 at 12.50 with 10 off gives 33.75. When quantity
                    // or price is zero, the amount entered on the line is kept.
                    line.Amount = Math.Round(line.Quantity * line.UnitPrice * (1 - line.Discount / 100), 2);
                }
                var rate = taxCodes.FirstOrDefault(t => t.Id == line.TaxCodeId)?.Rate ?? 0;
                // Each line's tax is rounded to cents before the totals add them, so the tax total
                // is a sum of rounded line taxes.
                line.TaxAmount = Math.Round(purchase.IsTaxInclusive ? line.Amount * rate / (100 + rate) : line.Amount * rate / 100, 2);
            }
            purchase.TaxTotal = purchase.Lines.Sum(l => l.TaxAmount);
            purchase.Subtotal = purchase.Lines.Sum(l => l.Amount);
            // An inclusive subtotal already holds the tax: 110 at 10% gives a total of 110 with 10
            // tax, while an exclusive 100 gives 110.
            purchase.TotalAmount = purchase.IsTaxInclusive ? purchase.Subtotal : purchase.Subtotal + purchase.TaxTotal;
        }

        /// <summary>A historical bill (owed before the conversion date) has its total entered, not worked out from lines.</summary>
        private static bool IsHistorical(Purchase purchase)
        {
            return (purchase as PurchaseEvent)?.IsHistorical == true;
        }

        /// <summary>
        /// Results are produced lazily as the caller enumerates them. The checks are independent,
        /// so several errors can come back together.
        /// </summary>
        public static IEnumerable<IValidationResult> Check(CompanyFileDatabase database, Purchase purchase, IEnumerable<Purchase> stored)
        {
            if (database.Table<Card>().FirstOrDefault(c => c.Id == purchase.CardId && c.Type == CardType.Supplier) == null)
            {
                yield return new ValidationResult(Severity.Error, "CardId", "Choose a supplier.");
            }
            if (purchase.DateOccurred == default(DateTime))
            {
                yield return new ValidationResult(Severity.Error, "DateOccurred", "Enter the date of the purchase.");
            }
            if (IsHistorical(purchase))
            {
                if (purchase.TotalAmount == 0)
                {
                    yield return new ValidationResult(Severity.Error, "TotalAmount", "Enter the amount of the purchase.");
                }
                // The date must fall strictly before the conversion date; a date equal to it is
                // rejected.
                if (purchase.DateOccurred.Date >= database.Single<CompanySettings>().ConvertDate.Date)
                {
                    yield return new ValidationResult(Severity.Error, "DateOccurred", "A historical purchase is dated before the conversion date.");
                }
            }
            else if (purchase.Lines == null || !purchase.Lines.Any(l => l.Amount != 0))
            {
                yield return new ValidationResult(Severity.Error, "Lines", "Enter at least one line with an amount.");
            }
            // A reused number is only a warning, and the purchase itself is skipped by Id.
            if (stored.Any(p => p.Id != purchase.Id && p.PurchaseNumber == purchase.PurchaseNumber))
            {
                yield return new ValidationResult(Severity.Warning, "PurchaseNumber", "This number is already used.");
            }
        }
    }
}
