/*
 * Maps business event domain interfaces to the UI facade types that display them. Lookups match
 * the exact Type key only, so a class that merely implements a listed interface finds nothing, and
 * callers must pass the interface type itself. An unlisted type gives null rather than an error.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.ProductionLine;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;
using AU = VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Entities.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;

namespace VALNEVIK.Huxley.UI.Controllers
{
    internal static class UIViewBusinessEventUiTypeMapping
    {
        /// <summary>
        /// Holds one entry per domain interface, built once when the class is initialised; no code
        /// here changes it afterwards. Some targets are not named after their event:
        /// IReceiveItemEvent maps to UIPurchaseOrder and IBuildItemEvent maps to UIBuildItem.
        /// Adding a key that is already present makes the initializer throw, which fails the whole
        /// class on first use.
        /// </summary>
        private static readonly IDictionary<Type, Type> BusinessDomainToUiTypeDictionary = new Dictionary<Type, Type>
                                                                                               {
                                                                                                   { typeof(ICashPaymentEvent), typeof(UICashPaymentEvent) },
                                                                                                   { typeof(ICashReceiptEvent), typeof(UICashReceiptEvent) },
                                                                                                   { typeof(ISaleEvent), typeof(UISaleEvent) },
                                                                                                   { typeof(IGeneralAccountingEvent), typeof(UIGeneralAccountingEvent) },
                                                                                                   { typeof(IPayRefundEvent), typeof(UIPayRefundEvent) },
                                                                                                   { typeof(IReceiveRefundEvent), typeof(UIReceiveRefundEvent) },
                                                                                                   { typeof(ISettleSaleReturnEvent), typeof(UISettleSaleReturnEvent) },
                                                                                                   { typeof(ISettlePurchaseReturnEvent), typeof(UISettlePurchaseReturnEvent) },
                                                                                                   { typeof(IReceivePaymentEvent), typeof(UIReceivePaymentEvent) },
                                                                                                   { typeof(IPayBillEvent), typeof(UIPayBillEvent) },
                                                                                                   { typeof(IPurchaseEvent), typeof(UIPurchaseEvent) },
                                                                                                   { typeof(AU.IEmployeePaymentEvent), typeof(UIEmployeePaymentEvent) },
                                                                                                   { typeof(IInventoryAdjustmentEvent), typeof(UIInventoryAdjustmentEvent) },
                                                                                                   { typeof(IBuildItemEvent), typeof(UIBuildItem) },
                                                                                                   { typeof(IReceiveItemEvent), typeof(UIPurchaseOrder) },
                                                                                                   { typeof(AU.IPaySuperannuationEvent), typeof(UIPaySuperannuationEvent) },
                                                                                                   { typeof(AU.IPayLiabilityEvent), typeof(UIPayLiabilityEvent) },
                                                                                                   { typeof(ITransferMoneyEvent), typeof(UITransferMoney) },
                                                                                               };

        /// <summary>
        /// TryGetValue leaves outValue null on a miss, so an unknown type yields null. A null
        /// argument makes the dictionary throw ArgumentNullException.
        /// </summary>
        public static Type GetType(Type busDomainType)
        {
            Type outValue = null;
            BusinessDomainToUiTypeDictionary.TryGetValue(busDomainType, out outValue);
            return outValue;
        }
    }
}
