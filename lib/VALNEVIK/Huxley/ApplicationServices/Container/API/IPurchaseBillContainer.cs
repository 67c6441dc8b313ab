using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// A bill being entered or changed, with what is paid on it now (from a bank or electronic
    /// payments account), the quote or order it converts, and what the save records with it.
    /// </summary>
    public interface IPurchaseBillContainer : IPurchaseContainer
    {
        IPurchaseEvent PurchaseEvent { get; set; }
        IPurchaseEventTemplate TemplateSource { get; set; }
        IPurchaseEventResetParameters ResetParameters { get; set; }
        bool IsInEditTemplateMode { get; set; }
        bool UpdateTemplateOnSave { get; set; }
        int ActionId { get; set; }
        bool IsFinanciallyEditable { get; set; }
        bool IsReconciled { get; set; }
        bool HasBackOrderLink { get; set; }
        ICardLookup CreateFromCard { get; set; }
        IPurchaseOrder ConvertedFromOrder { get; set; }
        IPurchaseQuote ConvertedFromQuote { get; set; }
        IReceiveItemEvent ReceiveItemEvent { get; set; }
        ComplianceRegion ComplianceRegion { get; set; }
        int BankAccountId { get; set; }
        int ElectronicPaymentsAccountId { get; set; }
        bool IsBankAccount { get; set; }
        bool IsReversal { get; set; }
        bool IsTaxInclusive { get; set; }
        /// <summary>What is paid on the bill as it is recorded.</summary>
        decimal PaidToday { get; set; }
        decimal PaidTodayForeign { get; set; }
        /// <summary>What was paid on the order the bill is made from, in the file's currency.</summary>
        decimal? TotalPaymentTowardsOrderInLocal { get; set; }
        /// <summary>The discounts taken on that order.</summary>
        decimal? DiscountLinesTotal { get; set; }
        /// <summary>The currency gain or loss the order carried from a converted file.</summary>
        decimal? MigratedGainLoss { get; set; }
        string SpendMoneyAutoStatementText { get; set; }
        string OcrAbn { get; set; }
        List<PurchaseEventItemLineContainer> PurchaseEventItemLines { get; set; }
    }
}
