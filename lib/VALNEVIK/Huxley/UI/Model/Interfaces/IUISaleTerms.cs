using System;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>The dates and amounts the credit terms of a sale give.</summary>
    public interface IUISaleTerms : IUICreditTerms
    {
        DateTime DiscountDate { get; }
        DateTime DueDate { get; }
        IUIAmount DiscountAmount { get; }
        decimal MonthFinanceCharge { get; }
    }
}
