/*
 * Runs the bank register's session by caching one container of blank entries and bank or credit
 * card accounts, and by remembering the shown account so its next event numbers survive a rebuild.
 * A save asks the screen, through SetContainerContents, to fill the container. It stops on errors
 * and lets ProcessValidationMessages cancel on warnings. It then records the entry and refreshes
 * the account's numbers. A sale or purchase is stored together with a payment for its full amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The bank register's session: the blank entries and accounts of its line, the next numbers
    /// of the account shown, and the recording of the entry the register puts in the container
    /// (spend or receive money; a sale or purchase with its payment in full).
    /// </summary>
    public class BankRegisterContext : UIContext, IBankRegisterContext
    {
        private BankRegisterContainer _container;
        /// <summary>
        /// The account last given to UpdateAccountContainerById, kept so that a rebuilt container
        /// gets that account's numbers back.
        /// </summary>
        private int? _accountId;

        public BankRegisterContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public BankRegisterType RegisterType { get; set; }

        /// <summary>Any value but NoReset has the container read again the next time it is asked for.</summary>
        public ContextResetStatus ResetContainerStatus { get; set; } = ContextResetStatus.ForceReset;

        public IBankRegisterContainer GetContainerObject()
        {
            if (_container == null || ResetContainerStatus != ContextResetStatus.NoReset)
            {
                // The date is read once, so all four blank entries start on the same client date.
                var today = DateUtility.TodayForClient();
                _container = new BankRegisterContainer
                {
                    NewSpendMoneyHelperObject = new SpendMoneyHelperObject { DateOccurred = today },
                    NewReceiveMoneyHelperObject = new ReceiveMoneyHelperObject { DateOccurred = today },
                    NewSaleHelperObject = new SaleHelperObject { DateOccurred = today },
                    NewPurchaseHelperObject = new PurchaseHelperObject { DateOccurred = today },
                    CheckingAccountList = Database.Table<Account>().Where(a => a.SubType == SubAccountType.Bank || a.SubType == SubAccountType.CreditCard).Cast<IAccount>().ToList()
                };
                // This must be set before the account refresh below. That refresh calls
                // GetContainerObject again, which would otherwise rebuild the container and
                // recurse without end.
                ResetContainerStatus = ContextResetStatus.NoReset;
                if (_accountId.HasValue)
                {
                    UpdateAccountContainerById(_accountId.Value);
                }
            }
            return _container;
        }

        public void ResetContainer()
        {
            _container = null;
        }

        public void UpdateAccountContainerById(int accountId)
        {
            // The account is remembered first so that later rebuilds restore it. The cast relies
            // on GetContainerObject always returning this class's own container.
            _accountId = accountId;
            ((BankRegisterContainer)GetContainerObject()).AccountContainer = new BankRegisterAccountContainer
            {
                AccountId = accountId,
                LastEventIdCashPayment = new CashPaymentEventService(Database).GetNextEventId(accountId),
                LastEventIdCashReceipt = new CashReceiptEventService(Database).GetNextEventId()
            };
        }

        public Dictionary<string, int> GetCount(List<string> businessEventUids)
        {
            var links = Database.Table<LinkedDocument>();
            // Counts the linked documents for each distinct uid. Distinct is needed because
            // ToDictionary throws on a repeated key: [a, a, b] gives the two keys a and b. An
            // empty list gives an empty dictionary.
            return businessEventUids.Distinct().ToDictionary(uid => uid, uid => links.Count(l => l.BusinessEventUid == uid));
        }

        public IEnumerable<IValidationResult> ValidateBankRegisterSpendMoneyRecurringTemplate(ISpendMoneyHelperObject helperObject)
        {
            var templates = CreateService<ICashPaymentEventTemplateService>();
            // Converts the entry to a cash payment event, builds a recurring template from it and
            // returns the template's validation results without storing anything.
            return templates.Validate(templates.CreateTemplateFromEvent(CreateService<ISpendMoneyHelperService>().ConvertHelperToEvent(helperObject)));
        }

        public IEnumerable<IValidationResult> ValidateBankRegisterReceiveMoneyRecurringTemplate(IReceiveMoneyHelperObject helperObject)
        {
            var templates = CreateService<ICashReceiptEventTemplateService>();
            return templates.Validate(templates.CreateTemplateFromEvent(CreateService<IReceiveMoneyHelperService>().ConvertHelperToEvent(helperObject)));
        }

        public SaveResult ProcessContainerObject()
        {
            var container = (BankRegisterContainer)GetContainerObject();
            // Cleared so that an entry recorded by an earlier save is not recorded again when the
            // screen sets none this time.
            container.HelperObjectToSave = null;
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
            // A null result means the container held no entry of a known kind, which is reported
            // as a failed save.
            var saved = Record(container);
            if (saved == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            // Refreshes the next numbers for the account just used, which also makes it the
            // remembered account.
            UpdateAccountContainerById(container.EventAccountId);
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = saved };
        }

        private object Record(BankRegisterContainer container)
        {
            switch (container.HelperObjectToSave)
            {
                case ISpendMoneyHelperObject spend:
                    spend.EventAccountId = container.EventAccountId;
                    // An empty EventId falls back to the number the screen last read; an entry's
                    // own number always wins.
                    spend.EventId = string.IsNullOrEmpty(spend.EventId) ? container.LastEventIdRead : spend.EventId;
                    var payment = CreateService<ISpendMoneyHelperService>().ConvertHelperToEvent(spend);
                    // Statement text goes only onto spend money payments and bill payments;
                    // receipts and sale payments do not get it.
                    payment.StatementText = container.StatementText;
                    return CreateService<IIntCashPaymentEventService>().InsertItem(payment);
                case IReceiveMoneyHelperObject receive:
                    receive.EventAccountId = container.EventAccountId;
                    receive.EventId = string.IsNullOrEmpty(receive.EventId) ? container.LastEventIdRead : receive.EventId;
                    return CreateService<IIntCashReceiptEventService>().InsertItem(CreateService<IReceiveMoneyHelperService>().ConvertHelperToEvent(receive));
                case ISaleHelperObject sale:
                    var saleEvent = CreateService<ISaleHelperService>().ConvertHelperToEvent(sale);
                    // Every sale line gets the container's description, replacing whatever the
                    // conversion set.
                    foreach (var line in saleEvent.Lines.OfType<SaleLine>())
                    {
                        line.Description = container.SalesLineDescription;
                    }
                    // The payment comes from the register account, covers the whole sale amount
                    // and takes the sale's date, so the sale is settled in full.
                    var received = new ReceivePaymentEvent { AccountId = container.EventAccountId, CardId = sale.CardId, DateOccurred = saleEvent.DateOccurred, Memo = sale.Memo, EventId = string.IsNullOrEmpty(sale.EventId) ? container.LastEventIdRead : sale.EventId };
                    received.Amount.Value = sale.EventAmount;
                    // The line points at the default accounts receivable account; with no such
                    // setting, AccountId is null.
                    var toSale = new ReceivePaymentToSaleEventLine { AccountId = LinkedAccount(DefaultAccountSettingType.AccountsReceivable) };
                    toSale.Amount.Value = sale.EventAmount;
                    received.Lines.Add(toSale);
                    var receipts = CreateService<IIntReceivePaymentEventService>();
                    // The payment is checked before the sale is stored, so a refused payment
                    // leaves no sale behind.
                    Check(receipts, received);
                    saleEvent = CreateService<ISaleEventService>().InsertItem(saleEvent);
                    // The sale's id exists only after its insert, which is why the payment is
                    // stored last.
                    toSale.SaleEventId = saleEvent.Id;
                    receipts.InsertItem(received);
                    return saleEvent;
                case IPurchaseHelperObject purchase:
                    var bill = CreateService<IPurchaseHelperService>().ConvertHelperToEvent(purchase);
                    var paid = new PayBillEvent { AccountId = container.EventAccountId, CardId = purchase.CardId, DateOccurred = bill.DateOccurred, Memo = purchase.Memo, EventId = string.IsNullOrEmpty(purchase.EventId) ? container.LastEventIdRead : purchase.EventId, StatementText = container.StatementText };
                    paid.Amount.Value = purchase.EventAmount;
                    var toBill = new PayBillToPurchaseEventLine { AccountId = LinkedAccount(DefaultAccountSettingType.AccountsPayable) };
                    toBill.Amount.Value = purchase.EventAmount;
                    paid.Lines.Add(toBill);
                    var payments = CreateService<IIntPayBillEventService>();
                    Check(payments, paid);
                    // The bill is stored first so that its new id can be set on the payment line.
                    bill = CreateService<IPurchaseEventService>().InsertItem(bill);
                    toBill.PurchaseEventId = bill.Id;
                    payments.InsertItem(paid);
                    return bill;
            }
            return null;
        }

        /// <summary>A sale's or purchase's payment refused (its number used, ...) stops the entry before its invoice or bill is stored: src saves the two as one.</summary>
        private static void Check(object payments, object payment)
        {
            // Validation runs through the service as an IValidator. Only error results stop the
            // entry; warnings are ignored.
            var errors = ((IValidator)payments).Validate(payment, null).Where(r => r.Severity == Severity.Error).ToList();
            if (errors.Any())
            {
                throw new HuxleyValidationException(errors);
            }
        }

        private int? LinkedAccount(DefaultAccountSettingType settingType)
        {
            // Gives the account set as the default for the setting type, or null when none is set.
            return Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == settingType)?.AccountId;
        }
    }
}
