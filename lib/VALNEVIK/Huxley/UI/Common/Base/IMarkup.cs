using VALNEVIK.Huxley.UI.Model.Facades.Reimburse;

namespace VALNEVIK.Huxley.UI.Common.Base
{
    /// <summary>How reimbursable expenses are marked up: by an amount or a percent, then rounded.</summary>
    public interface IMarkup
    {
        MarkupType MarkupType { get; set; }
        CalculationMethod CalculationMethod { get; set; }
        decimal Amount { get; set; }
        decimal Percent { get; set; }
        int RoundingMethod { get; set; }
        decimal PriceMultipleOf { get; set; }
        decimal PriceEndIn { get; set; }
        RoundingDirection RoundingDirection { get; set; }
    }
}
