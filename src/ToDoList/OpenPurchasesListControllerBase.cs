using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class OpenPurchasesListControllerBase<IServ, IPubBusObj, UIEnt> : BaseControllerBusinessObject<IServ, IPubBusObj, UIEnt>
        where IServ : class, IServiceBase
        where IPubBusObj : class, IOpenPurchaseList
        where UIEnt : class, IUIObject<IPubBusObj>
    {
        private IPayBillController _payBillController;

        /// <summary>
        /// Chains to the parameterless constructor first, so event wiring and the dictionary exist
        /// before the controller is stored; PayCheckedBills later replaces this field per group.
        /// </summary>
        public OpenPurchasesListControllerBase(IPayBillController payBillController) :this()
        {
            _payBillController = payBillController;
        }

        public OpenPurchasesListControllerBase()
        {
            LoadDataOnBackgroundWorker = true;
            OnDataListLoadCompleted += OpenPurchasesListControllerBase_OnDataListLoadCompleted;
            TransactionCheckStates = new Dictionary<int, bool>();
            // Starts true, so ticks are neither saved nor restored until a caller sets this to
            // false.
            IsResetData = true;
        }

        void OpenPurchasesListControllerBase_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            // With a full reset requested the saved ticks are left unused and the reloaded rows
            // keep their own Checked values.
            if (IsResetData) 
                return;

            RestoreCheckStates();
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            if(!IsResetData)
            {
                // Clearing first matters because SaveCheckStates uses Add, which throws on an Id
                // already present; saving here reads DataList before the base reset replaces it.
                TransactionCheckStates.Clear();
                SaveCheckStates();
            }
            base.OnResetData(repopulateOnly);
        }

        public Dictionary<int, bool> TransactionCheckStates { get; set; }

        public bool IsResetData { get; set; }

        public void SaveCheckStates()
        {
            // Only ticked rows are recorded, so every stored value is true and a restore can only
            // tick rows, never untick them.
            foreach (var transaction in CheckedTransactions)
            {
                TransactionCheckStates.Add(transaction.Id, transaction.Checked);
            }
        }

        public void RestoreCheckStates()
        {
            if (TransactionCheckStates.Count == 0)
                return;

            foreach (var transaction in TransactionCheckStates)
            {
                // Matches the saved Id against each row's identity; rows that are not
                // UIOpenPurchaseItem become null through the cast and are skipped, as are Ids no
                // longer in the list.
                var item = DataList.FirstOrDefault(x => x.GetIdentity() == transaction.Key) as UIOpenPurchaseItem;

                if (item != null)
                    item.Checked = transaction.Value;
            }
        }

        public IEnumerable<UIOpenPurchaseItem> CheckedTransactions
        {
            get
            {
                // If DataList is not a sequence of UIOpenPurchaseItem the result is empty;
                // otherwise the Where is lazy, so each enumeration reflects the current ticks.
                var dataList = DataList as IEnumerable<UIOpenPurchaseItem>;
                if (dataList == null)
                    return new List<UIOpenPurchaseItem>();

                return dataList.Where(x => x.Checked);
            }
        }

        public int CheckedTransactionCount
        {
            get { return CheckedTransactions.Count(); }
        }

        public bool PayBill(UIOpenPurchaseItem transaction, DateTime transactionDate)
        {
            // A new helper per call, sharing this controller's Context.
            var pbh = new ToDoListHelper(Context);

            return pbh.PayBill(transaction, transactionDate);
        }

        public bool PayCheckedBills(IEnumerable<UIOpenPurchaseItem> openPurchaseItems, DateTime transactionDate)
        {
            // Example: items for card 5 with no currency, card 5 in currency 2 and card 7 form
            // three groups, so three payments are saved.
            var groupedOpenBills = openPurchaseItems.GroupBy(p => new { p.CardId, p.ForeignCurrencyId });

            foreach (var openBillGroup in groupedOpenBills)
            {
                // A new controller per group keeps each payment's record separate; subclasses
                // supply it by overriding GetPayBillController.
                _payBillController = GetPayBillController();

                // A new record for the group's supplier; every item in the group shares this
                // CardId.
                var entityInfo = new EntityInfo(null, null, EditMode.New, openBillGroup.First().CardId);
                
                var piContext = new PayBillContext(Context);
                // Faults raised by this payment's context are forwarded to the list's Context
                // until the save below completes.
                piContext.OnDecoratorFault += payBillContext_OnDecoratorFault;

                _payBillController.InitializeController(piContext, entityInfo);
                ((Purchases.PayBillController)_payBillController).InvokeInjectDataRecord(_payBillController.DataRecord);

                _payBillController.DataRecord.DateOccurred = transactionDate;

                var uiOpenPurchase = openBillGroup.First();
                // Currency fields are set only for a foreign-currency group; the rate is the
                // cached manual rate, or 1.00 when the currency is not in the cache.
                if (uiOpenPurchase.ForeignCurrencyId.HasValue)
                {
                    _payBillController.DataRecord.ForeignCurrencyId = uiOpenPurchase.ForeignCurrencyId;
                    _payBillController.DataRecord.ForeignCurrencyCode = uiOpenPurchase.ForeignCurrencyCode;
                    var currencies = Context.GetCachedItemMap<ICurrencyLookup>();
                    if (currencies.ContainsKey((int)uiOpenPurchase.ForeignCurrencyId))
                    {
                        var theCurrency = currencies[(int)uiOpenPurchase.ForeignCurrencyId];
                        _payBillController.DataRecord.CurrencyExchangeRate = theCurrency.ManualExchangeRate;
                    }
                    else
                    {
                        // set it to  default 1.0 as with PayBill
                        _payBillController.DataRecord.CurrencyExchangeRate = 1.00M;
                    }
                }

                foreach (var openPurchase in openBillGroup)
                {
                    _payBillController.ApplyPaymentToLine(openPurchase);
                }

                // The account is cleared and the business object's AccountId takes the default
                // cash account, or 0 when no cash account default is configured.
                _payBillController.DataRecord.Account = null;// cash account, to be loaded and defaulted during save
                var cashAccount = Context.DefaultAccounts.FirstOrDefault(x => x.SettingType == DefaultAccountSettingType.CashAccount);
                ((IBaseTransferEvent)_payBillController.DataRecord.BusinessObject).AccountId = cashAccount != null ? cashAccount.AccountId : 0;
                
                var supplierBuyingDetails = _payBillController.DataRecord.SupplierBuyingDetails;
                if (supplierBuyingDetails != null)
                {
                    // Copies the supplier's remittance setting onto the payment only when buying
                    // details exist.
                    _payBillController.DataRecord.RemittanceStatus = UIDocumentActionMethods.ConvertDocumentActionToUIDocumentAction(supplierBuyingDetails.RemittanceStatus);
                }

                _payBillController.SetStatementText();
                _payBillController.SaveChanges(new[] { _payBillController.DataRecord });
                piContext.OnDecoratorFault -= payBillContext_OnDecoratorFault;
            }
            // Returns true whenever every group has been saved without an exception.
            return true;
        }

        protected virtual IPayBillController GetPayBillController()
        {
            return new Purchases.PayBillController();
        }

        private void payBillContext_OnDecoratorFault(object sender, DecoratorFaultArgs e)
        {
            Context.InvokeOnDecoratorFault(e);
        }
    }
}
