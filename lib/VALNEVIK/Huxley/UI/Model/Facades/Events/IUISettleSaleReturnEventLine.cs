using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An invoice or order of the customer with what a credit applies to it.</summary>
    public interface IUISettleSaleReturnEventLine
    {
        SaleRegisterType LineType { get; }
        DateTime Date { get; }
        decimal TotalDue { get; }
        decimal AppliedAmount { get; set; }
    }
}
