/*
 * Two helpers on PayrollCategoryType: one tests for any of the four superannuation kinds at once,
 * the other turns a kind into the name a list shows.
 */
namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    public static class PayrollCategoryTypeExtensions
    {
        /// <summary>True for every kind of superannuation category.</summary>
        public static bool IsSuper(this PayrollCategoryType type)
        {
            // SuperannuationExpense counts as well as the plain and the before- and after-tax
            // deduction kinds, so one call covers them all.
            return type == PayrollCategoryType.Superannuation || type == PayrollCategoryType.SuperannuationExpense
                || type == PayrollCategoryType.SuperannuationDeductionBeforeTax || type == PayrollCategoryType.SuperannuationDeductionAfterTax;
        }

        /// <summary>The name a list shows for the kind of category.</summary>
        public static string GetPayrollTypeName(this PayrollCategoryType type)
        {
            switch (type)
            {
                case PayrollCategoryType.Wages: return "Wages";
                case PayrollCategoryType.Superannuation: return "Superannuation";
                case PayrollCategoryType.SuperannuationDeductionBeforeTax: return "Superannuation Deduction Before Tax";
                case PayrollCategoryType.SuperannuationDeductionAfterTax: return "Superannuation Deduction After Tax";
                case PayrollCategoryType.Deduction: return "Deduction";
                case PayrollCategoryType.Expense: return "Expense";
                // The plural member Entitlements shows as the singular "Entitlement".
                case PayrollCategoryType.Entitlements: return "Entitlement";
                case PayrollCategoryType.Tax: return "Tax";
                // Kinds with no case, such as SuperannuationExpense, fall back to the enum
                // member's own name, so they show exactly as spelled in code.
                default: return type.ToString();
            }
        }
    }
}
