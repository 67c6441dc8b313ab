namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    public static class PayrollCategoryTypeExtensions
    {
        /// <summary>True for every kind of superannuation category.</summary>
        public static bool IsSuper(this PayrollCategoryType type)
        {
            return type == PayrollCategoryType.Superannuation || type == PayrollCategoryType.SuperannuationExpense
                || type == PayrollCategoryType.SuperannuationDeductionBeforeTax || type == PayrollCategoryType.SuperannuationDeductionAfterTax;
        }
    }
}
