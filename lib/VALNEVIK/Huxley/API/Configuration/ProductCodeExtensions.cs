namespace VALNEVIK.Huxley.API.Configuration
{
    public static class ProductCodeExtensions
    {
        /// <summary>Payroll comes with the Plus level and above.</summary>
        public static bool IncludesPayroll(this ProductCode productCode)
        {
            return productCode == ProductCode.Plus || productCode == ProductCode.Premier || productCode == ProductCode.Enterprise || productCode == ProductCode.Cloud;
        }
    }
}
