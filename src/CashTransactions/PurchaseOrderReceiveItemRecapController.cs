/*
 * Builds the journal preview for receiving items against a purchase order, and adds the journals
 * of a same-day bill payment when one is made. GetJournalTransactions first rebuilds a
 * receive-item event from the UI event's header and lines, points it at the
 * UnclearedInterdepDepositAccount default account, and previews it together with the freight line
 * converted from the event in parameter slot 0. If the UI event has a nonzero PaidToday and
 * parameter slot 2 holds a pay-bill event, that event is also previewed through the pay-bill
 * service and merged in.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.OrderQuote;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class PurchaseOrderReceiveItemRecapController : RecapTransactionsHelperController<IIntPurchaseOrderService, IPurchaseOrder, UIPurchaseOrderReceiveItemEventList, UIPurchaseOrderReceiveItemEvent>
    {
        private IPurchaseOrderService _purchaseOrderService;
        private IPayBillEventService _payBillEventService;

        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            var once = GetReceiveItemJournals();

            // A payment preview needs both a nonzero amount paid today and a pay-bill event passed
            // in, so a zero PaidToday skips it even when the event exists.
            if (CurrentEvent != null && ((UIPurchaseOrderReceiveItemEvent)CurrentEvent).PaidToday != 0
                && PayBillEvent != null)
            {
                var jtList = PayBillEventService.PreviewEvent(PayBillEvent);
                // Union, unlike Concat, drops any payment journal that equals one already in the
                // receipt journals under default equality, and the merge runs lazily when the
                // result is enumerated.
                once = once.Union(jtList);
            }

            return once;
        }

        /// <summary>
        /// This is the UI receive-item event passed in as the first parameter, and it supplies the
        /// freight line. It is null when no parameters were passed or when the first one is of
        /// another type.
        /// </summary>
        private UIPurchaseOrderReceiveItemEvent PurchaseOrderReceiveItemEvent
        {
            get
            {
                if (EntInfo.Parameters.Any())
                    return EntInfo.Parameters[0] as UIPurchaseOrderReceiveItemEvent;
                return null;
            }
        }

        /// <summary>
        /// Copies a UI freight line into a new API freight line: net amount, description, and the
        /// ids of job and account, each left null when the UI line has none.
        /// </summary>
        private Huxley.API.Entities.Lines.IPurchaseOrderFreightLine ConvertUIFrieghtLineModal(UIPurchaseOrderFreightLine uiPurchaseOrderFreightLine)
        {
            var ppfl = PurchaseOrderService.GetNewFreightLine();
            ppfl.Amount.Value = uiPurchaseOrderFreightLine.NetAmount;
            ppfl.JobId = uiPurchaseOrderFreightLine.Job == null ? (int?)null : uiPurchaseOrderFreightLine.Job.Id;
            ppfl.Description = uiPurchaseOrderFreightLine.Description;
            ppfl.AccountId = uiPurchaseOrderFreightLine.Account == null ? (int?)null : uiPurchaseOrderFreightLine.Account.Id;
            return ppfl;
        }

        private IEnumerable<IJournalTransaction> GetReceiveItemJournals()
        {
            IEnumerable<IJournalTransaction> journals = null;
            var receiveItem = ReceiveItemService.GetNewItem();
            if (receiveItem != null)
            {
                receiveItem.Memo = CurrentEvent.Memo;
                receiveItem.DateOccurred = CurrentEvent.DateOccurred;
                // First throws if no default account with this setting type is configured.
                var uiterportAccount = Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.UnclearedInterdepDepositAccount);
                receiveItem.AccountId = uiterportAccount.AccountId;
                receiveItem.ForeignCurrencyId = CurrentEvent.ForeignCurrencyId;
                receiveItem.ForeignCurrencyCode = CurrentEvent.ForeignCurrencyCode;
                receiveItem.CurrencyExchangeRate = CurrentEvent.CurrencyExchangeRate;

                foreach (var recvItemLineUI in CurrentEvent.Lines.OfType<UIPurchaseOrderReceiveItemEventLine>())
                {
                    var recvItemLine = ReceiveItemService.GetNewLine();
                    recvItemLine.Description = recvItemLineUI.Description;
                    recvItemLine.ItemId = recvItemLineUI.BusinessObject.ItemId;
                    recvItemLine.LocationId = recvItemLineUI.BusinessObject.LocationId;
                    recvItemLine.AccountId = recvItemLineUI.BusinessObject.AccountId;
                    recvItemLine.JobId = recvItemLineUI.BusinessObject.JobId;
                    // The line's amount before tax, as recording the receipt posts it.
                    recvItemLine.Amount.Value = recvItemLineUI.NetAmount;
                    recvItemLine.AmountForeign = recvItemLineUI.BusinessObject.AmountForeign;
                    recvItemLine.UnitCount = recvItemLineUI.Quantity;
                    // Unit price is derived from the net amount, so 100 over 4 units gives 25; a
                    // quantity of 0 yields 0 instead of dividing by zero, and the foreign amount
                    // on the next line follows the same rule.
                    recvItemLine.UnitAmount.Value = (recvItemLine.UnitCount == 0 ? 0 : recvItemLine.Amount.Value / recvItemLine.UnitCount);
                    recvItemLine.UnitAmountForeign = (recvItemLine.UnitCount == 0 ? 0 : recvItemLine.AmountForeign / recvItemLine.UnitCount);
                    receiveItem.Lines.Add(recvItemLine);
                }

                // The freight line is passed as a separate argument rather than added to the
                // event's lines.
                journals = ReceiveItemService.PreviewEventWithPO(receiveItem, ConvertUIFrieghtLineModal(PurchaseOrderReceiveItemEvent.FreightLine));
            }
            return journals;
        }

        private IPurchaseOrderService PurchaseOrderService
        {
            get
            {
                if (_purchaseOrderService == null)
                {
                    _purchaseOrderService = (IPurchaseOrderService)Context.CreateService<Huxley.API.Services.OrderQuote.IPurchaseOrderService>();
                }
                return _purchaseOrderService;
            }
        }

        private IPayBillEvent PayBillEvent
        {
            get
            {
                // Count() > 2 guards the index; with fewer parameters the property is null and no
                // payment journals are added.
                if (EntInfo.Parameters.Count() > 2)
                    return EntInfo.Parameters[2] as IPayBillEvent;

                return null;
            }
        }

        private IPayBillEventService PayBillEventService
        {
            get
            {
                if (_payBillEventService == null)
                {
                    _payBillEventService = (IPayBillEventService)Context.CreateService<Huxley.API.Services.Accounting.IPayBillEventService>();
                }
                return _payBillEventService;
            }
        }

        /// <summary>
        /// Unlike the other services this one is not cached, so every access calls
        /// Context.CreateService again and GetNewItem, GetNewLine and PreviewEventWithPO each go
        /// through a separate call.
        /// </summary>
        private IReceiveItemEventService ReceiveItemService
        {
            get { return Context.CreateService<IReceiveItemEventService>(); }
        }
    }
}
