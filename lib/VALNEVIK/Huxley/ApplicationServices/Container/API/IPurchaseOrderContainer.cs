using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A purchase order being entered or changed, with the deposit paid on it now and the items received against it.</summary>
    public interface IPurchaseOrderContainer : IPurchaseContainer
    {
        IPurchaseOrder PurchaseOrder { get; set; }
        IPurchaseOrderTemplate TemplateSource { get; set; }
        IPurchaseOrderResetParameters ResetParameters { get; set; }
        IReceiveItemEvent ReceiveItemEvent { get; set; }
        bool IsInEditTemplateMode { get; set; }
        int ActionId { get; set; }
        bool IsPurchaseOrderPayment { get; set; }
        bool IsReceiveItemReversal { get; set; }
        /// <summary>Whether the items received on the order were reversed since; null when not known.</summary>
        bool? IsReceiveItemHasReversal { get; set; }
        /// <summary>The customer of the sale the order was made from.</summary>
        ICustomer ConvertedSalesCustomerId { get; set; }
        bool IsBankAccount { get; set; }
        int BankAccountId { get; set; }
        int ElectronicPaymentAccountId { get; set; }
        ComplianceRegion ComplianceRegion { get; set; }
        string SpendMoney_AutoStatementText { get; set; }
        /// <summary>The deposit paid on the order as it is recorded.</summary>
        decimal PaidToday { get; set; }
        decimal PaidTodayForeign { get; set; }
        List<PurchaseOrderItemLineContainer> PurchaseOrderItemLines { get; set; }
    }
}
