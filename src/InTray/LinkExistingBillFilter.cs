/*
 * Holds the options for the existing-bill purchase search. SupplierId is derived from Supplier and
 * throws NotSupportedException on assignment.
 */
using System;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.API.ApplicationServices.Container;

namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
    public class LinkExistingBillFilter : IGetPurchaseEventsFilter
    {
        public UICard Supplier { get; set; }

        public int? SupplierId
        {
            get { return Supplier == null ? (int?)null : Supplier.Id; }
            set { throw new NotSupportedException(); }
        }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }

        public bool IsStatusAll { get; set; }

        public bool ShowAttached { get; set; }
    }
}
