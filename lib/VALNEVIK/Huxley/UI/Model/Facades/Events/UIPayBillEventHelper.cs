/*
 * Spreads a supplier payment over its open bills by setting the applied amount of each line. It
 * either matches one bill exactly, or fills the bills oldest first until the amount runs out, in
 * local or foreign amounts. The line setters carry each amount on to the payment's stored lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIPayBillEventHelper : IUIPayBillEventHelper
    {
        /// <summary>
        /// Applies the whole payment to the first open bill whose owed total equals it, and returns
        /// that line's index. Returns null, leaving every line untouched, when no bill matches.
        /// Example: paid 120 against bills owing 80, 120 and 120 gives index 1.
        /// </summary>
        public int? ApplyExactAmountToBill(UIPayBillEvent payBill)
        {
            var lines = payBill.Lines;
            for (var i = 0; i < lines.Count; i++)
            {
                if (lines[i].LineType == PurchaseRegisterType.Bill && lines[i].StatusCode == PurchaseRegisterStatus.OpenBill && lines[i].TotalOwed == payBill.AmountPaid)
                {
                    lines[i].AppliedAmount = payBill.AmountPaid;
                    return i;
                }
            }
            return null;
        }

        public decimal AutoApplyPaymentsOnPurchase(UIPayBillEvent payBill, decimal amount)
        {
            foreach (var line in OpenBills(payBill))
            {
                // Each open bill gets what is left, capped at what it owes and never below 0,
                // which overwrites any amount already entered. Example: 250 over bills owing 100
                // and 200 applies 100 and 150.
                line.AppliedAmount = Math.Max(0, Math.Min(amount, line.TotalOwed ?? 0));
                amount -= line.AppliedAmount;
            }
            // What could not be applied; it is positive when the amount exceeds all open bills.
            return amount;
        }

        public decimal AutoApplyPaymentsOnPurchaseForeign(UIPayBillEvent payBill, decimal amount)
        {
            foreach (var line in OpenBills(payBill))
            {
                line.AppliedAmountForeign = Math.Max(0, Math.Min(amount, line.TotalOwedForeign ?? 0));
                amount -= line.AppliedAmountForeign;
            }
            return amount;
        }

        private static IEnumerable<IUIPayBillEventLine> OpenBills(UIPayBillEvent payBill)
        {
            // Materialized so that the filter and sort run once, before any amounts change.
            return payBill.Lines.Where(l => l.LineType == PurchaseRegisterType.Bill && l.StatusCode == PurchaseRegisterStatus.OpenBill).OrderBy(l => l.Date).ToList();
        }
    }
}
