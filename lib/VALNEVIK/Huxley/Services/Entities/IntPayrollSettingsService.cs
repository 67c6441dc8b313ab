using System.Linq;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The payroll settings record as payroll setup sees it: absent until payroll is set up (a record
    /// another service made on first use, of no payroll year, is none), and made together with the
    /// payroll categories every payroll needs.
    /// </summary>
    public class IntPayrollSettingsService : StoreService<IPayrollSettings, PayrollSettings>, IIntPayrollSettingsService
    {
        public IntPayrollSettingsService(CompanyFileDatabase database) : base(database)
        {
        }

        public IPayrollSettings GetPayrollSettings()
        {
            return GetAllItems().FirstOrDefault(s => s.CurrentYear != 0);
        }

        public IPayrollSettings InsertDefaultPayrollSettings()
        {
            var settings = GetNewItem();
            settings.CurrentYear = DateUtility.GetPayrollYear(DateUtility.TodayForClient());
            InsertPayrollSettingsAndSystemPayrollCategories(settings);
            return GetPayrollSettings();
        }

        /// <summary>Stores the settings and adds the base wages, tax and superannuation categories that are missing (the super guarantee a percentage of gross wages, whose rate the super rate change assistant changes).</summary>
        public void InsertPayrollSettingsAndSystemPayrollCategories(IPayrollSettings settings)
        {
            var hourly = AddCategory(new WagesPayrollCategory { Name = "Base Hourly", WageType = WagePayrollCategoryType.Hourly, HourlyRateMultiplier = 1 });
            AddCategory(new WagesPayrollCategory { Name = "Base Salary", WageType = WagePayrollCategoryType.Salary });
            AddCategory(new TaxPayrollCategory { Name = "PAYG Withholding" });
            AddCategory(new SuperannuationExpensePayrollCategory { Name = "Superannuation Guarantee", ContributionBasis = SuperannuationContributionBasis.SuperGuarantee, CalculationBasis = SuperannuationCalculationBasis.PercentageOfPayrollCategory, CalculationBasisPercentage = 11.5m, PrintOnPayAdvice = true });
            settings.DefaultHourlyWagesPayrollCategoryId = hourly;
            if (Records.Count == 0)
            {
                InsertItem(settings);
            }
            else
            {
                settings.Id = Records[0].Id;
                UpdateItem(settings);
            }
        }

        private int AddCategory<T>(T category) where T : PayrollCategory
        {
            var existing = Database.FindAll<PayrollCategory>().FirstOrDefault(c => c.Name == category.Name);
            if (existing != null)
            {
                return existing.Id;
            }
            category.Id = Database.FindAll<PayrollCategory>().Select(c => c.Id).DefaultIfEmpty().Max() + 1;
            category.IsSystem = true;
            Database.Table<T>().Add(category);
            Database.Save();
            return category.Id;
        }
    }
}
