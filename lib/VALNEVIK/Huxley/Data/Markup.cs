/*
 * Settings for a markup: its type and calculation method, a fixed amount and a percent, and
 * rounding controls made up of a method, a multiple, an ending and a direction.
 */
using VALNEVIK.Huxley.UI.Common.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reimburse;

namespace VALNEVIK.Huxley.Data
{
    public class Markup : IMarkup
    {
        public MarkupType MarkupType { get; set; }
        public CalculationMethod CalculationMethod { get; set; }
        public decimal Amount { get; set; }
        public decimal Percent { get; set; }
        public int RoundingMethod { get; set; }
        public decimal PriceMultipleOf { get; set; }
        public decimal PriceEndIn { get; set; }
        public RoundingDirection RoundingDirection { get; set; }
    }
}
