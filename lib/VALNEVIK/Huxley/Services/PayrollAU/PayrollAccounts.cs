using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.PayrollAU
{
    /// <summary>
    /// The accounts pays post to: a category's own linked accounts first, else the payroll linked
    /// accounts of its kind. Null when neither is set.
    /// </summary>
    public static class PayrollAccounts
    {
        /// <summary>The account an amount of the category is debited to when a pay is recorded (wages, employer superannuation and expenses).</summary>
        public static int? Expense(CompanyFileDatabase database, PayrollCategory category, PayrollCategoryType type)
        {
            return category?.LinkedAccountId ?? Linked(database, type == PayrollCategoryType.Superannuation ? DefaultAccountSettingType.SuperannuationExpense : DefaultAccountSettingType.PayrollExpenseControlAccount);
        }

        /// <summary>The account a liability of the category is credited to when a pay is recorded, and debited when it is paid.</summary>
        public static int? Payable(CompanyFileDatabase database, PayrollCategory category, PayrollCategoryType type)
        {
            switch (type)
            {
                case PayrollCategoryType.Tax:
                    return category?.LinkedAccountId ?? Linked(database, DefaultAccountSettingType.PayrollPayAsYouGoTaxPayableAccount);
                case PayrollCategoryType.Superannuation:
                    return category?.PayableAccountId ?? Linked(database, DefaultAccountSettingType.SuperannuationLiability);
                case PayrollCategoryType.Expense:
                    return category?.PayableAccountId ?? Linked(database, DefaultAccountSettingType.EmployeeLiabilities);
                default:
                    return category?.LinkedAccountId ?? category?.PayableAccountId ?? Linked(database, DefaultAccountSettingType.EmployeeLiabilities);
            }
        }

        private static int? Linked(CompanyFileDatabase database, DefaultAccountSettingType type)
        {
            return database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == type)?.AccountId;
        }
    }
}
