namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    /// <summary>The settings of the set item prices shortcut, kept for the session.</summary>
    public class UIItemPricingShortcut
    {
        public PricingApplyMethod ApplyMethod { get; set; } = PricingApplyMethod.Ignore;
        public PricingBasisForCalc BasisForCalc { get; set; } = PricingBasisForCalc.AverageCost;
        public PricingCalcMethod CalcMethod { get; set; } = PricingCalcMethod.PercentMarkup;
        public PricingMethod PricingMethod { get; set; } = PricingMethod.DollarAccount;
        public PricingRoundMethod RoundingMethod { get; set; } = PricingRoundMethod.RoundToNearest;
        public decimal GrossProfitValue { get; set; }
        public decimal PercentMarginValue { get; set; }
        public decimal PercentMarkupValue { get; set; }
        /// <summary>The multiple prices are rounded to under RoundTo.</summary>
        public decimal PriceMultipleValue { get; set; }
        /// <summary>The cents prices end in under EndWith, such as 0.99.</summary>
        public decimal PriceEndInValue { get; set; }
    }
}
