using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.BusinessLayer.Utilities
{
    public static class DistributeRemainderHelper
    {
        /// <summary>
        /// Makes the lines add up to the sale's total: what rounding left between the total and the
        /// lines (with their tax when the sale is tax exclusive) goes on the line of the largest amount.
        /// </summary>
        public static void DistributeRemainders(IEnumerable<ISaleEventFinancialLine> lines, ISaleEvent sale)
        {
            var list = lines.ToList();
            if (!list.Any())
            {
                return;
            }
            var remainder = sale.TotalAmount - list.Sum(l => sale.IsTaxInclusive ? l.Amount : l.Amount + l.TaxAmount);
            list.OrderByDescending(l => System.Math.Abs(l.Amount)).First().Amount += remainder;
        }
    }
}
