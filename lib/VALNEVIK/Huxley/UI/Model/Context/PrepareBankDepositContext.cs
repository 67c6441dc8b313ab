using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The prepare bank deposit screen's session: a new deposit (a receipt into the bank whose
    /// lines take money out of the undeposited funds account), a stored one or its reversal, and
    /// saving the deposit the screen puts in the container, which posts it.
    /// </summary>
    public class PrepareBankDepositContext : UIContext, IUIContainerProcessContext
    {
        private IPrepareBankDepositContainer _container;

        public PrepareBankDepositContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        private IIntCashReceiptEventService Receipts => CreateService<IIntCashReceiptEventService>();

        public IPrepareBankDepositContainer GetContainerObject()
        {
            return _container;
        }

        public IPrepareBankDepositContainer GetContainerObject(int cashReceiptId)
        {
            var receipt = Receipts.GetItemById(cashReceiptId);
            return receipt == null ? null : _container = Fill(receipt);
        }

        public IPrepareBankDepositContainer GetReversalContainerObject(int cashReceiptId)
        {
            var receipt = Receipts.GetItemById(cashReceiptId);
            return receipt == null ? null : _container = Fill(Receipts.GetReversal(receipt));
        }

        public IPrepareBankDepositContainer GetNewContainerObject()
        {
            var receipt = Receipts.GetNewItem();
            receipt.IsTaxInclusive = true;
            return _container = Fill(receipt);
        }

        public void ResetContainer()
        {
            _container = null;
        }

        /// <summary>Keeps the ticked transactions in the company file, to be ticked again next time.</summary>
        public void SaveSelectedItemIds(List<int> ids)
        {
            Database.Single<BankDepositSelection>().EventIds = ids;
            Database.Save();
        }

        /// <summary>Has the screen put its deposit in a container, stops at errors, lets listeners refuse warnings, then saves (posts) it; the ticks kept are cleared.</summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new PrepareBankDepositContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }
            var deposit = container.CashReceipt;
            if (deposit == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            deposit = deposit.IsNew ? Receipts.InsertItem(deposit) : Receipts.UpdateItem(deposit);
            SaveSelectedItemIds(new List<int>());
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = deposit };
        }

        private PrepareBankDepositContainer Fill(VALNEVIK.Huxley.API.Entities.ICashReceiptEvent receipt)
        {
            return new PrepareBankDepositContainer { CashReceipt = receipt, CashReceiptNextEventId = Receipts.GetNextEventId(), StoredSelectedItemIds = Database.Single<BankDepositSelection>().EventIds.ToList() };
        }
    }
}
