/*
 * A flat bag of values for one sale: event and line accounts, date, category, card, memo, amount,
 * job and tax code.
 */
using System;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;

namespace VALNEVIK.Huxley.Data
{
    public class SaleHelperObject : ISaleHelperObject, ICloneable
    {
        public int EventAccountId { get; set; }
        public DateTime DateOccurred { get; set; }
        public int? CategoryId { get; set; }
        public string EventId { get; set; }
        public int? CardId { get; set; }
        public string Memo { get; set; }
        public decimal EventAmount { get; set; }
        public int LineAccountId { get; set; }
        public int? JobId { get; set; }
        public int? TaxCodeId { get; set; }

        /// <summary>
        /// Shallow copy; every member is a value type or a string, so the copy shares nothing
        /// changeable with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
