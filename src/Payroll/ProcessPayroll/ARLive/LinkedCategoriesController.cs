/*
 * Prepares the list of payroll categories that can be linked to one employee's payroll detail
 * during a pay run. Categories already linked are shown ticked and locked. PrepareData takes the
 * detail id, the employee name, the already-selected ids and the pay-run reference data from the
 * controller parameters, in that order. It then filters and sorts the categories. SaveChanges adds
 * only the newly ticked categories, and only when SaveChangesToEmployeeCard was set after
 * initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Decorators;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.Utilities.General;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class LinkedCategoriesController : BaseController
    {
        /// <summary>
        /// Exact, case-sensitive descriptions of system categories that are hidden from the list;
        /// non-system categories with these names still appear.
        /// </summary>
        private static readonly List<string> FinalPayPayrollCategories = new List<string>
                                                                             {
                                                                                 "FP: Unused AL - A (R)",
                                                                                 "FP: AL Loading Lump Sum A (R)",
                                                                                 "FP: Unused AL - ULT",
                                                                                 "FP: AL Loading - ULT",
                                                                                 "FP: Unused LSL - Lump Sum B",
                                                                                 "FP: Unused LSL - Lump Sum A (R)",
                                                                                 "FP: Unused LSL - Lump Sum A (T)",
                                                                                 "FP: Unused LSL - ULT"
                                                                             };

        private IPayRunReferenceDataContainer _referenceData;
        private IList<int> _selectedCategoryIds;
        private bool? _stpPhase2Registration;
        /// <summary>
        /// Read once from the company's STP registration property and cached; a missing or
        /// non-boolean property counts as false.
        /// </summary>
        public bool IsStpPhase2 => _stpPhase2Registration ?? (_stpPhase2Registration = GetStpPhase2Registration()).Value;

        public new IPayRunContext Context => (IPayRunContext)base.Context;

        public int EmployeePayrollDetailId { get; set; }
        public string EmployeeName { get; set; }
        public IList<UILinkedCategory> PayrollCategories { get; set; }
        public bool SaveChangesToEmployeeCard { get; set; }

        /// <summary>
        /// Ticked rows that were not already linked, because pre-selected rows are read-only.
        /// </summary>
        public List<UILinkedCategory> GetAddedCategories()
        {
            return PayrollCategories.Where(c => c.Checked && !c.ReadOnly).ToList();
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            PrepareData();
        }

        private void PrepareData()
        {
            var parameters = EntInfo.Parameters;

            // All four parameters are required; fewer throws before any cast is attempted.
            if (parameters == null || parameters.Length < 4)
            {
                throw new HuxleyApplicationException("Cannot initialize LinkedCategoriesController without proper data");
            }

            EmployeePayrollDetailId = (int)parameters[0];
            EmployeeName = (string)parameters[1];
            _selectedCategoryIds = (IList<int>)parameters[2];
            _referenceData = (IPayRunReferenceDataContainer)parameters[3];

            // Excludes employee superannuation and total-adjustment categories, and the listed
            // final-pay system categories. Under STP phase 2 it also excludes categories mapped to
            // SuperannuationYEA with no phase 2 category. The result is sorted by category type,
            // then description.
            PayrollCategories = _referenceData.PayrollCategories.Values
                .Where(c => c.Type != PayrollCategoryType.EmployeeSuperannuation &&
                    c.Type != PayrollCategoryType.TotalAdjustments &&
                            (!IsStpPhase2 || !(c.StpCategory == STPCategory.SuperannuationYEA && c.Stp2Category == STPCategory.None)) &&
                            (!c.IsSystem || !FinalPayPayrollCategories.Contains(c.Description)))
                .Select(c
                    => new UILinkedCategory
                        {
                            CategoryId = c.Id,
                            Description = c.Description,
                            CategoryType = c.Type,
                            WageType = c.WageType,
                            AccountId = c.AccountId,
                            ExpenseAccountId = c.ExpenseAccountId,
                            Checked = _selectedCategoryIds.Contains(c.Id),
                            ReadOnly = _selectedCategoryIds.Contains(c.Id)
                        })
                .OrderBy(c => c.CategoryType)
                .ThenBy(c => c.Description)
                .ToList();

            // Reset on every preparation, so nothing is saved unless the caller opts in after
            // initialization.
            SaveChangesToEmployeeCard = false;
        }

        public void SaveChanges()
        {
            if (!SaveChangesToEmployeeCard)
            {
                return;
            }

            var payrollCategoriesForEmployee = GetAddedCategories().Select(a => a.CategoryId).ToArray();

            // Skips the context call when nothing new was ticked.
            if (payrollCategoriesForEmployee.IsEmpty())
            {
                return;
            }

            Context.AddPayrollCategories(EmployeePayrollDetailId, payrollCategoriesForEmployee);
        }

        private bool GetStpPhase2Registration()
        {
            // Passes false to CreateService, which is used here to read a single company property.
            var service = Context.CreateService<ICompanyPropertyService>(false);
            var stpPhase2 = (service.GetProperty(KnownCompanyProperty.ProtectSTPRegistration) as ICompanyPropertyBool)?.Value;
            return stpPhase2 ?? false;
        }
    }
}
