/*
 * Supports a shortcut dialog that spreads one account's budget over twelve periods. The selected
 * budget and the financial year come from the object array in EntInfo.Parameters. The option list
 * names the spreading modes, and the Calculate methods each return one period's amount for a mode,
 * rounded to two decimals with midpoint values rounded away from zero.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Components.Budget;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Converters.Entities;
using VALNEVIK.Huxley.UI.Model.Converters.Entities.Base;
using VALNEVIK.Huxley.UI.Model.Entities.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Budgets;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Utilities.EnumText;
using VALNEVIK.Huxley.UI.Model.Print.Registers;
using VALNEVIK.Huxley.UI.Print;
using VALNEVIK.Huxley.UI.Model.Entities.Registers;
using VALNEVIK.Huxley.UI.API.Services.UIServices.Core;
using VALNEVIK.Huxley.UI.API.Services.UIServices.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Framework.Diagnostics;
using VALNEVIK.Huxley.UI.Framework.UIServices.Entities;
using VALNEVIK.Huxley.Core.Extensions;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;

namespace VALNEVIK.Huxley.UI.Controllers.Budgets
{
    /// <summary>
    /// This is the  AccountBudgetShortCutController
    /// </summary>
    public class AccountBudgetShortCutController : BaseControllerBusinessObject<IPresentationAccountsService, 
        IAccountsSummary, IAccountsSummary, UIAccountBudgetList, UIAccountBudget>
    {
        #region Properties

        /// <summary>
        /// Gets the AccountBudget
        /// </summary>
        public UIAccountBudget AccountBudget
        {
            get { return SelectedBudget; }
        }

        #endregion

        #region Private Properties

        public UIAccountBudget SelectedBudget
        {
            get
            {
                // Parameters is taken as an object array whose slot 0 holds the budget. Any other
                // object type there yields null.
                return ((object[])this.EntInfo.Parameters)[0] as UIAccountBudget;
            }
        }

        BudgetFinancialYear FinYear
        {
            get
            {
                var finYear = BudgetFinancialYear.Current;
                // Slot 1 is used only when it holds a BudgetFinancialYear. Otherwise the current
                // year is assumed.
                if (((object[])this.EntInfo.Parameters)[1] is BudgetFinancialYear)
                    finYear = (BudgetFinancialYear)((object[])this.EntInfo.Parameters)[1];
                return finYear;
            }
        }

        #endregion



        public int GetCompanyStartMonth()
        {
            if (Context.Company != null)
            {
                // The start month is the month after the last fiscal month, wrapping 12 to 1. For
                // example, LastFiscalMonth 3 gives 4.
                return Context.AccountingProperties.LastFiscalMonth >= 12 ? 1 : Context.AccountingProperties.LastFiscalMonth + 1;
            }
            return (1);
        }

        public string GetBudgetYear()
        {
            if (Context.Company != null)
            {
                return ((FinYear == BudgetFinancialYear.Current)
                           ? Context.AccountingProperties.CurrentFiscalYear.ToString()
                           : (Context.AccountingProperties.CurrentFiscalYear + 1).ToString());
            }
            return (string.Empty);
        }

        public string GetAccountNumberAndName()
        {
            // Both parts come from the record cast to UIAccountSummary, joined by five spaces.
            // With no record it returns an empty string.
            return (DataRecord != null ? ((UIAccountSummary)DataRecord).AccountNumberAndName + "     " + ((UIAccountSummary)DataRecord).AccountName : string.Empty);
        }

        public List<KeyValuePair<BudgetForPeriod, string>> GetBudgetForList()
        {
            return new List<KeyValuePair<BudgetForPeriod, string>>
                       {
                           new KeyValuePair<BudgetForPeriod, string>(
                               BudgetForPeriod.Monthly, ((BudgetForPeriod.Monthly)).GetLocalisedText(ProductProfile)),
                           
                           new KeyValuePair<BudgetForPeriod, string>(
                               BudgetForPeriod.Quarterly, (BudgetForPeriod.Quarterly).GetLocalisedText(ProductProfile)),
                            new KeyValuePair<BudgetForPeriod, string>(
                               BudgetForPeriod.Half, (BudgetForPeriod.Half).GetLocalisedText(ProductProfile)),
                           new KeyValuePair<BudgetForPeriod, string>(
                               BudgetForPeriod.Yearly, (BudgetForPeriod.Yearly).GetLocalisedText(ProductProfile)),
                             new KeyValuePair<BudgetForPeriod, string>(
                               BudgetForPeriod.Divide, (BudgetForPeriod.Divide).GetLocalisedText(ProductProfile) + " "  + GetBudgetYear()),
                           
                       };
        }

        public decimal CalculateMonthly(int Period, decimal MonthlyAmount, decimal MonthlyIncrease)
        {
            // This is a linear increase: period 1 is the base amount, and each later period adds
            // one increment. For example, period 3 with 100 and 5 gives 110.00.
            return decimal.Round(MonthlyAmount + (Period - 1) * MonthlyIncrease, 2, MidpointRounding.AwayFromZero);
        }

        public decimal CalculateMonthlyPercentage(int Period, decimal MonthlyAmount, decimal PercentageIncrease)
        {
            decimal amount = 0;
            amount = MonthlyAmount;
            // The increase compounds once per period after the first, and it is rounded at every
            // step. For example, period 3 with 100 and 10% gives 110.00, then 121.00. A period of
            // 1 or less returns the base amount.
            for (var i = 1; i < Period; i++)
            {
                amount *= (1 + ((PercentageIncrease) / 100M));
                amount = decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
            }
            return decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
        }

        public decimal CalculateMonthlyFrom(int Period, decimal TotalAmount)
        {
            // The total is divided over the months left from this period through 12. For example,
            // period 4 with 900 gives 900 / 9 = 100.00. Period 13 makes the divisor zero, and
            // decimal division then throws.
            return decimal.Round(TotalAmount / (12 - (Period - 1)), 2, MidpointRounding.AwayFromZero);
        }



        public decimal CalculateQuarterly(int Period, decimal Qtr1, decimal Qtr2, decimal Qtr3, decimal Qtr4)
        {
            decimal amount = 0;
            // Each quarter's total is split evenly over its three periods. For example, Qtr2 of
            // 1000 gives 333.33 for periods 4 to 6. Periods outside 1 to 12 give 0.
            if (Period >= 1 && Period <= 3) { amount = Qtr1 / 3; }
            if (Period >= 4 && Period <= 6) { amount = Qtr2 / 3; }
            if (Period >= 7 && Period <= 9) { amount = Qtr3 / 3; }
            if (Period >= 10 && Period <= 12) { amount = Qtr4 / 3; }

            return (decimal.Round(amount, 2, MidpointRounding.AwayFromZero));
        }

        public decimal CalculateHalf(int Period, decimal Half1, decimal Half2)
        {
            decimal amount = 0;
            // Each half's total is split over six periods. For example, 1000 gives 166.67. Periods
            // outside 1 to 12 give 0.
            if (Period >= 1 && Period <= 6) { amount = Half1 / 6; }
            if (Period >= 7 && Period <= 12) { amount = Half2 / 6; }

            return (decimal.Round(amount, 2, MidpointRounding.AwayFromZero));
        }

        public decimal CalculateYear(int Period, decimal YearAmount)
        {
            // Period is not used here. Every period gets a twelfth of the year amount, for example
            // 1000 gives 83.33.
            return decimal.Round(YearAmount / 12, 2, MidpointRounding.AwayFromZero);
        }
    }
}
