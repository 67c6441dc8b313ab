using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Reads the payroll category lists from the stored categories, by name.</summary>
    public class PresentationPayrollService : IPresentationPayrollService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationPayrollService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IWagesPayrollCategorySummary> GetWagesPayrollCategorySummary() => Of(t => t == PayrollCategoryType.Wages);

        public IEnumerable<IDeductionPayrollCategorySummary> GetDeductionPayrollCategorySummary() => Of(t => t == PayrollCategoryType.Deduction);

        public IEnumerable<IExpensePayrollCategorySummary> GetExpensePayrollCategorySummary() => Of(t => t == PayrollCategoryType.Expense);

        public IEnumerable<IEntitlementsPayrollCategorySummary> GetEntitlementsPayrollCategorySummary() => Of(t => t == PayrollCategoryType.Entitlements);

        /// <summary>The leave categories, those the employee accrues this payroll year first.</summary>
        public IEnumerable<IEntitlementsPayrollCategorySummary> GetCurrentPayrollYearEntitlementsWithAccrualsSummary(int employeePayrollDetailsId)
        {
            var accrued = _database.Table<EmployeePayrollDetails>().Where(d => d.Id == employeePayrollDetailsId).SelectMany(d => d.PayrollCategoryIds).ToList();
            return Of(t => t == PayrollCategoryType.Entitlements).OrderBy(c => !accrued.Contains(c.Id)).ToList();
        }

        public IEnumerable<ISuperannuationPayrollCategorySummary> GetSuperannuationPayrollCategorySummary() => Of(t => t.IsSuper());

        public IEnumerable<ITaxesPayrollCategorySummary> GetTaxesPayrollCategorySummary() => Of(t => t == PayrollCategoryType.Tax);

        private List<PayrollCategory> Of(Func<PayrollCategoryType, bool> kind)
        {
            return _database.FindAll<PayrollCategory>().Where(c => kind(c.Type)).OrderBy(c => c.Name).Select(_database.Copy).ToList();
        }
    }
}
