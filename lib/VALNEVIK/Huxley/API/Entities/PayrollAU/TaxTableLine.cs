namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>One bracket of a tax scale.</summary>
    public class TaxTableLine
    {
        public decimal EarningsLessThan { get; set; }
        public decimal CoefficientA { get; set; }
        public decimal CoefficientB { get; set; }
    }
}
