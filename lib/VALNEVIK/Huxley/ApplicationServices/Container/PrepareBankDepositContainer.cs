/*
 * Holds a cash receipt event and its next event id, plus the ids of stored selected items.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PrepareBankDepositContainer : IPrepareBankDepositContainer
    {
        public ICashReceiptEvent CashReceipt { get; set; }
        public string CashReceiptNextEventId { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can enumerate it before any selection is stored.
        /// </summary>
        public IEnumerable<int> StoredSelectedItemIds { get; set; } = new List<int>();
    }
}
