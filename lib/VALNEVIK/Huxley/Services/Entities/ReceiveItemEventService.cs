using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// What the company file keeps of items received against orders: one receipt for each order,
    /// which receiving more adds to. When the file links a clearing account for items received, a
    /// receipt posts its journal: each line's value is debited to its inventory or expense account
    /// and the order's freight to its account, and the clearing account is credited with the total,
    /// which the bill made from the order debits back. A change takes the old journal off first.
    /// </summary>
    public class ReceiveItemEventService : StoreService<IReceiveItemEvent, ReceiveItemEvent>, IReceiveItemEventService, IIntReceiveItemEventService
    {
        private ReceiveItemEvent _replaced;

        public ReceiveItemEventService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>The reference of the stock movements a receipt posts.</summary>
        public static string Reference(int receiveItemEventId)
        {
            return "RECEIVE " + receiveItemEventId;
        }

        /// <summary>The part of a line's amount that the units received come to, rounded to the cent.</summary>
        public static decimal Share(decimal amount, decimal received, decimal quantity)
        {
            return quantity == 0 ? 0 : Math.Round(amount * received / quantity, 2);
        }

        public override IReceiveItemEvent GetNewItem()
        {
            return new ReceiveItemEvent { DateOccurred = DateTime.Today };
        }

        public IReceiveItemEventLine GetNewLine()
        {
            return new ReceiveItemEventLine();
        }

        public IReceiveItemEvent GetItemByOrderId(int purchaseOrderId)
        {
            return Database.Copy(Records.FirstOrDefault(r => r.PurchaseOrderId == purchaseOrderId));
        }

        public int GetReceiveItemIdByOrderId(int purchaseOrderId)
        {
            return Records.FirstOrDefault(r => r.PurchaseOrderId == purchaseOrderId)?.Id ?? 0;
        }

        public bool IsReceiveItemReversalByOrderId(int purchaseOrderId)
        {
            return false;
        }

        public bool IsReceiveItemHasReversalByOrderId(int purchaseOrderId)
        {
            return false;
        }

        public IEnumerable<IJournalTransaction> PreviewEvent(IReceiveItemEvent businessEvent)
        {
            return CashEventRules.Preview(Journal((ReceiveItemEvent)businessEvent), businessEvent.DateOccurred, businessEvent.Memo, "PJ");
        }

        /// <summary>The freight line's amount, when it has an account, is taken in with the items.</summary>
        public IEnumerable<IJournalTransaction> PreviewEventWithPO(IReceiveItemEvent receiveItem, IPurchaseOrderFreightLine freightLine)
        {
            var receipt = (ReceiveItemEvent)Database.Copy(receiveItem);
            receipt.Freight = freightLine?.Amount.Value ?? 0;
            receipt.FreightAccountId = freightLine?.AccountId;
            return PreviewEvent(receipt);
        }

        /// <summary>The same units and amounts taken out again, dated today, not yet saved.</summary>
        public IReceiveItemEvent GetReversal(IReceiveItemEvent businessEvent)
        {
            var reversal = (ReceiveItemEvent)Database.Copy(businessEvent);
            reversal.Id = 0;
            reversal.DateOccurred = DateTime.Today;
            reversal.Memo = "Reversal: " + businessEvent.EventId;
            reversal.Freight = -reversal.Freight;
            foreach (var line in reversal.Lines.Cast<ReceiveItemEventLine>())
            {
                line.UnitCount = -line.UnitCount;
                line.Amount = -line.Amount;
            }
            return reversal;
        }

        public bool IsFinanciallyEditable(IReceiveItemEvent businessEvent)
        {
            return CashEventRules.IsFinanciallyEditable(Database, businessEvent.DateOccurred);
        }

        public override IReceiveItemEvent UpdateItem(IReceiveItemEvent item, out IEnumerable<API.Core.Validation.IValidationResult> results)
        {
            _replaced = Records.FirstOrDefault(r => r.Id == item.Id);
            try
            {
                return base.UpdateItem(item, out results);
            }
            finally
            {
                _replaced = null;
            }
        }

        protected override void OnSaving(ReceiveItemEvent record)
        {
            if (_replaced != null)
            {
                JournalRules.Post(Database, Journal(_replaced), -1, _replaced.DateOccurred);
            }
            JournalRules.Post(Database, Journal(record), 1, record.DateOccurred);
        }

        protected override void OnDeleting(ReceiveItemEvent record)
        {
            JournalRules.Post(Database, Journal(record), -1, record.DateOccurred);
        }

        /// <summary>Nothing posts while no clearing account is linked, nor for lines with no units.</summary>
        private static List<IGeneralAccountingEventLine> Journal(ReceiveItemEvent receipt)
        {
            var lines = new List<IGeneralAccountingEventLine>();
            if (receipt.AccountId == null)
            {
                return lines;
            }
            foreach (var line in receipt.Lines.Where(l => l.AccountId != null && l.UnitCount != 0 && l.Amount.Value != 0))
            {
                lines.Add(new GeneralJournalLine { AccountId = line.AccountId.Value, Amount = line.Amount.Value, Memo = line.Description });
            }
            if (receipt.Freight != 0 && receipt.FreightAccountId != null)
            {
                lines.Add(new GeneralJournalLine { AccountId = receipt.FreightAccountId.Value, Amount = receipt.Freight, Memo = "Freight" });
            }
            if (lines.Any())
            {
                lines.Add(new GeneralJournalLine { AccountId = receipt.AccountId.Value, Amount = lines.Sum(l => l.Amount), IsCredit = true, Memo = receipt.Memo });
            }
            return lines;
        }
    }
}
