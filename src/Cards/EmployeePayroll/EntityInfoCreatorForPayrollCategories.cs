/*
 * Chooses which payroll category facade to open, read-only, for a given employee payroll details
 * line type, and which extra argument to open it with. The line type is tested against known line
 * classes in a fixed order. Wage, tax, expense, deduction and entitlement lines open their
 * category with no arguments. Superannuation lines pass a SuperannuationContributionBasis worked
 * out from the category object the caller supplies, using two static lookup tables that are set up
 * once and shared by every call. Line types that match nothing give EntityInfo.Empty.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Controllers.Cards.EmployeePayroll
{
  public static class EntityInfoCreatorForPayrollCategories
  {
    /// <summary>
    /// Maps an after-tax super deduction basis to the matching superannuation basis. It holds only
    /// two entries, so any other basis makes the indexer throw KeyNotFoundException.
    /// </summary>
    private static readonly IDictionary<SuperDeductionAfterTaxContributionBasis, SuperannuationContributionBasis> SuperDeductionAfterTaxToSuperContributionMapper = (IDictionary<SuperDeductionAfterTaxContributionBasis, SuperannuationContributionBasis>) new Dictionary<SuperDeductionAfterTaxContributionBasis, SuperannuationContributionBasis>()
    {
      {
        SuperDeductionAfterTaxContributionBasis.PercentageOfWagesOffsetByTakeHomeEmployee,
        SuperannuationContributionBasis.PercentageOfWagesOffsetByTakeHomeEmployee
      },
      {
        SuperDeductionAfterTaxContributionBasis.DollarsPerWeek,
        SuperannuationContributionBasis.DollarsPerWeek
      }
    };
    /// <summary>
    /// Maps an expense category basis to a superannuation basis. The indexer throws
    /// KeyNotFoundException for any basis not listed here.
    /// </summary>
    private static readonly IDictionary<ExpensePayrollCategoryContributionBasis, SuperannuationContributionBasis> ExpensePayrollCategoryToSuperContributionMapper = (IDictionary<ExpensePayrollCategoryContributionBasis, SuperannuationContributionBasis>) new Dictionary<ExpensePayrollCategoryContributionBasis, SuperannuationContributionBasis>()
    {
      {
        ExpensePayrollCategoryContributionBasis.OrdinaryTimeEarnings,
        SuperannuationContributionBasis.OrdinaryTimeEarnings
      },
      {
        ExpensePayrollCategoryContributionBasis.TotalWages,
        SuperannuationContributionBasis.TotalWages
      },
      {
        ExpensePayrollCategoryContributionBasis.DollarsPerPayPeriod,
        SuperannuationContributionBasis.DollarsPerPayPeriod
      },
      {
        // Percentage of ordinary time has no superannuation basis to match, so it maps to None and
        // not to OrdinaryTimeEarnings.
        ExpensePayrollCategoryContributionBasis.PercentageOfOrdinaryTime,
        SuperannuationContributionBasis.None
      }
    };

    /// <summary>
    /// uiPayrollCategory is read only for superannuation lines. For every other line type it may be
    /// null, and only the type and id decide the result.
    /// </summary>
    public static EntityInfo GetEntityInfoBasedOnPayrollLine(
      Type payrollLineType,
      int payrollCategoryId,
      IUIObject<IPayrollCategoryBase> uiPayrollCategory)
    {
      // Stays Empty when no branch assigns a value. That is the result for unrecognised line
      // types.
      EntityInfo entityInfo = EntityInfo.Empty;
      // Hourly and salary lines both open the hourly wages category facade.
      if (payrollLineType == typeof (UIEmployeePayrollDetailsHourlyLine) || payrollLineType == typeof (UIEmployeePayrollDetailsSalaryLine))
      {
        entityInfo = new EntityInfo(typeof (UIHourlyWagesPayrollCategory), payrollCategoryId, EditMode.ReadOnly, (object[]) null);
      }
      else
      {
        // Each of these branches returns at once; only the wage and the two superannuation
        // branches that assign entityInfo fall through to the final return.
        if (payrollLineType == typeof (UIEmployeePayrollDetailsTaxLine))
          return new EntityInfo(typeof (UITaxesPayrollCategory), payrollCategoryId, EditMode.ReadOnly, (object[]) null);
        if (payrollLineType == typeof (UIEmployeePayrollDetailsExpenseLine))
          return new EntityInfo(typeof (UIExpensePayrollCategory), payrollCategoryId, EditMode.ReadOnly, (object[]) null);
        if (payrollLineType == typeof (UIEmployeePayrollDetailsDeductionLine) || payrollLineType == typeof (UIEmployeePayrollDetailsUserDefinedDeductionLine))
          return new EntityInfo(typeof (UIDeductionPayrollCategory), payrollCategoryId, EditMode.ReadOnly, (object[]) null);
        if (payrollLineType == typeof (UIEmployeePayrollDetailsEntitlementLine) || payrollLineType == typeof (UIEmployeePayrollDetailsUserDefinedEntitlementLine))
          return new EntityInfo(typeof (UIEntitlementPayrollCategory), payrollCategoryId, EditMode.ReadOnly, (object[]) null);
        // For superannuation lines, when the category has the expected facade type, its own
        // ContributionBasis is translated through a table. Otherwise None is passed. The
        // before-tax branch that follows ignores the category's basis: a matching category always
        // yields PercentageOfWagesBeforeTax.
        if (payrollLineType == typeof (UIEmployeePayrollDetailsSuperannuationExpenseLine) || payrollLineType == typeof (UIEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine))
        {
          UISuperannuationExpensePayrollCategory expensePayrollCategory = uiPayrollCategory as UISuperannuationExpensePayrollCategory;
          // Example: an expense category with basis TotalWages opens with
          // SuperannuationContributionBasis.TotalWages, while one with PercentageOfOrdinaryTime
          // opens with None.
          entityInfo = (UIObject<IPayrollCategoryBase>) expensePayrollCategory != (UIObject<IPayrollCategoryBase>) null ? new EntityInfo(typeof (UISuperannuationExpensePayrollCategory), payrollCategoryId, EditMode.ReadOnly, (object) EntityInfoCreatorForPayrollCategories.ExpensePayrollCategoryToSuperContributionMapper[expensePayrollCategory.ContributionBasis]) : new EntityInfo(typeof (UISuperannuationExpensePayrollCategory), payrollCategoryId, EditMode.ReadOnly, (object) SuperannuationContributionBasis.None);
        }
        else if (payrollLineType == typeof (UIEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine) || payrollLineType == typeof (UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine))
          return (UIObject<IPayrollCategoryBase>) (uiPayrollCategory as UISuperannuationDeductionBeforeTaxPayrollCategory) != (UIObject<IPayrollCategoryBase>) null ? new EntityInfo(typeof (UISuperannuationDeductionBeforeTaxPayrollCategory), payrollCategoryId, EditMode.ReadOnly, (object) SuperannuationContributionBasis.PercentageOfWagesBeforeTax) : new EntityInfo(typeof (UISuperannuationDeductionBeforeTaxPayrollCategory), payrollCategoryId, EditMode.ReadOnly, (object) SuperannuationContributionBasis.None);
        else if (payrollLineType == typeof (UIEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine) || payrollLineType == typeof (UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine))
        {
          UISuperannuationDeductionAfterTaxPayrollCategory afterTaxCategory = uiPayrollCategory as UISuperannuationDeductionAfterTaxPayrollCategory;
          // A DollarsPerWeek after-tax category opens with
          // SuperannuationContributionBasis.DollarsPerWeek. A null or mismatched category opens
          // with None instead.
          entityInfo = (UIObject<IPayrollCategoryBase>) afterTaxCategory != (UIObject<IPayrollCategoryBase>) null ? new EntityInfo(typeof (UISuperannuationDeductionAfterTaxPayrollCategory), payrollCategoryId, EditMode.ReadOnly, (object) EntityInfoCreatorForPayrollCategories.SuperDeductionAfterTaxToSuperContributionMapper[afterTaxCategory.ContributionBasis]) : new EntityInfo(typeof (UISuperannuationDeductionAfterTaxPayrollCategory), payrollCategoryId, EditMode.ReadOnly, (object) SuperannuationContributionBasis.None);
        }
      }
      return entityInfo;
    }
  }
}
