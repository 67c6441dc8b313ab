using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A bill or order of the supplier with what a debit applies to it.</summary>
    public interface IUISettlePurchaseReturnEventLine
    {
        PurchaseRegisterType LineType { get; }
        DateTime Date { get; }
        decimal TotalOwed { get; }
        decimal AppliedAmount { get; set; }
    }
}
