using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.PayrollAU
{
    /// <summary>
    /// One employee's pay from the standard pay lines of the payroll details: wages (salary shared
    /// over the pays of a year, the standard pay's hours at the hourly rate times the category's multiplier),
    /// superannuation deducted before tax, tax withheld by the employee's tax table (at the top rate
    /// without a tax file number), deductions, employer superannuation and expenses, and the hours of
    /// leave accrued.
    /// </summary>
    public static class PayCalculator
    {
        public const decimal NoTaxFileNumberRate = 0.47m;

        public static int PaysPerYear(EmployeePaymentFrequency frequency)
        {
            switch (frequency)
            {
                case EmployeePaymentFrequency.Fortnightly: return 26;
                case EmployeePaymentFrequency.TwiceMonthly: return 24;
                case EmployeePaymentFrequency.Monthly: return 12;
                case EmployeePaymentFrequency.Quarterly: return 4;
                case EmployeePaymentFrequency.Daily: return 260;
                default: return 52;
            }
        }

        /// <summary>
        /// Tax withheld from a pay: the pay's weekly equivalent (whole dollars and 99 cents) is looked up
        /// in the first scale line whose limit it is under; the weekly tax, a × earnings − b to the whole
        /// dollar and never below nil, is taken back to the pay's period.
        /// </summary>
        public static decimal Tax(ITaxTable table, decimal taxableEarnings, int paysPerYear)
        {
            if (table == null || taxableEarnings <= 0)
            {
                return 0;
            }
            var weekly = Math.Floor(taxableEarnings * paysPerYear / 52) + 0.99m;
            var line = table.Lines.OrderBy(l => l.EarningsLessThan).FirstOrDefault(l => weekly < l.EarningsLessThan) ?? table.Lines.OrderBy(l => l.EarningsLessThan).LastOrDefault();
            if (line == null)
            {
                return 0;
            }
            var weeklyTax = Math.Max(0, Math.Round(weekly * line.CoefficientA - line.CoefficientB, MidpointRounding.AwayFromZero));
            return Math.Round(weeklyTax * 52 / paysPerYear, MidpointRounding.AwayFromZero);
        }

        public static List<EmployeePayLine> Calculate(CompanyFileDatabase database, EmployeePayrollDetails details, PayRun payRun)
        {
            var paysPerYear = PaysPerYear(payRun.PaymentFrequency);
            var periods = Math.Max(1, payRun.StandardPayPeriod + payRun.LeaveInAdvancePeriod);
            var categories = database.FindAll<PayrollCategory>();
            var lines = new List<EmployeePayLine>();
            var standardHours = (details.HoursInWeeklyPayPeriod ?? 0) * 52 / paysPerYear * periods;
            foreach (var payLine in details.StandardPay)
            {
                var category = categories.FirstOrDefault(c => c.Id == payLine.PayrollCategoryId);
                if (category == null)
                {
                    continue;
                }
                var line = NewLine(category.Type, category.Type == PayrollCategoryType.Wages && category.WageType == WagePayrollCategoryType.Hourly);
                line.PayrollCategoryId = category.Id;
                line.Type = category.Type;
                if (category.Type == PayrollCategoryType.Wages && category.WageType == WagePayrollCategoryType.Salary)
                {
                    line.Hours = standardHours;
                    line.Amount = Math.Round(details.AnnualSalary / paysPerYear * periods, 2);
                }
                else if (category.Type == PayrollCategoryType.Wages)
                {
                    line.Hours = payLine.Hours * periods;
                    line.Amount = HourlyAmount(category, details, line.Hours);
                }
                lines.Add(line);
            }
            Recalculate(database, details, payRun, lines, null);
            return lines;
        }

        /// <summary>An hourly wages line's amount: its hours at the employee's hourly rate times the category's multiplier.</summary>
        public static decimal HourlyAmount(PayrollCategory category, EmployeePayrollDetails details, decimal hours)
        {
            return Math.Round(hours * details.HourlyRate * (category.HourlyRateMultiplier == 0 ? 1 : category.HourlyRateMultiplier), 2);
        }

        /// <summary>
        /// Works out again the lines that follow from the wages (leave accrued, superannuation,
        /// deductions, expenses, tax) after a change to the pay, all but the line the user set.
        /// </summary>
        public static void Recalculate(CompanyFileDatabase database, EmployeePayrollDetails details, PayRun payRun, IList<EmployeePayLine> lines, EmployeePayLine kept)
        {
            var paysPerYear = PaysPerYear(payRun.PaymentFrequency);
            var periods = Math.Max(1, payRun.StandardPayPeriod + payRun.LeaveInAdvancePeriod);
            var categories = database.FindAll<PayrollCategory>();
            var gross = lines.Where(l => l.Type == PayrollCategoryType.Wages).Sum(l => l.Amount);
            var hours = lines.Where(l => l.Type == PayrollCategoryType.Wages).Sum(l => l.Hours);
            foreach (var line in lines.Where(l => l.Type != PayrollCategoryType.Wages && l != kept))
            {
                var category = categories.First(c => c.Id == line.PayrollCategoryId);
                // A percentage of one wages category is of that category's wages; of a group of wages (or none named), of all wages.
                var ofWages = categories.FirstOrDefault(c => c.Id == category.CalculationBasisPayrollCategoryId)?.Type == PayrollCategoryType.Wages;
                var basis = lines.Where(l => l.Type == PayrollCategoryType.Wages && !category.ExemptPayrollCategoryIds.Contains(l.PayrollCategoryId) && (!ofWages || l.PayrollCategoryId == category.CalculationBasisPayrollCategoryId)).Sum(l => l.Amount);
                switch (line.Type)
                {
                    case PayrollCategoryType.Superannuation:
                        line.Amount = Superannuation(database, category, details.EmployeeId, payRun.PaymentDate, basis, paysPerYear, periods);
                        break;
                    case PayrollCategoryType.Entitlements:
                        line.Hours = category.IsCalculationBasisPercentage ? Math.Round(hours * category.CalculationBasisPercentage / 100, 4) : category.CalculationBasisAmount * periods;
                        break;
                    case PayrollCategoryType.Tax:
                        break;
                    default:
                        line.Amount = category.IsCalculationBasisPercentage
                            ? Math.Round(basis * category.CalculationBasisPercentage / 100, 2)
                            : Math.Round(PerPay(category.CalculationBasisAmount, category.DeductionCalculationBasisPeriod, paysPerYear) * periods, 2);
                        break;
                }
            }
            var taxable = gross - lines.Where(l => l.Type == PayrollCategoryType.SuperannuationDeductionBeforeTax).Sum(l => l.Amount);
            var table = database.FindById<TaxTable>(details.TaxTableId ?? 0);
            foreach (var line in lines.Where(l => l.Type == PayrollCategoryType.Tax && l != kept))
            {
                line.Amount = string.IsNullOrWhiteSpace(details.TaxFileNumber)
                    ? Math.Floor(taxable * NoTaxFileNumberRate)
                    : Tax(table, taxable / periods, paysPerYear) * periods;
            }
        }

        /// <summary>A line of the kind of its category, so it is known by the interfaces of that kind only.</summary>
        public static EmployeePayLine NewLine(PayrollCategoryType type, bool isHourly)
        {
            switch (type)
            {
                case PayrollCategoryType.Wages: return isHourly ? new EmployeePayHourlyWagesLine() : new EmployeePayLine();
                case PayrollCategoryType.Deduction: return new EmployeePayDeductionLine();
                case PayrollCategoryType.Tax: return new EmployeePayTaxLine();
                case PayrollCategoryType.Superannuation: return new EmployeePaySuperannuationExpenseLine();
                case PayrollCategoryType.SuperannuationDeductionBeforeTax: return new EmployeePaySuperannuationDeductionBeforeTaxLine();
                case PayrollCategoryType.SuperannuationDeductionAfterTax: return new EmployeePaySuperannuationDeductionAfterTaxLine();
                case PayrollCategoryType.Entitlements: return new EmployeePayEntitlementLine();
                case PayrollCategoryType.Expense: return new EmployeePayExpenseLine();
                default: return new EmployeePayLine();
            }
        }

        /// <summary>What the employee is paid: wages less superannuation deducted before tax, tax withheld and deductions.</summary>
        public static decimal NetPay(IEnumerable<IEmployeePaymentTemplateLineBase> lines)
        {
            return lines.Sum(l => IsWages(l.Type) ? l.Amount : IsWithheld(l.Type) ? -l.Amount : 0);
        }

        public static bool IsWages(PayrollCategoryType type)
        {
            return type == PayrollCategoryType.Wages;
        }

        public static bool IsWithheld(PayrollCategoryType type)
        {
            return type == PayrollCategoryType.Tax || type == PayrollCategoryType.Deduction || type == PayrollCategoryType.SuperannuationDeductionBeforeTax || type == PayrollCategoryType.SuperannuationDeductionAfterTax;
        }

        /// <summary>
        /// Employer superannuation: a percentage of the wages it is based on, or a set amount; none
        /// while the employee's wages of the payment month, this pay's included, are under the
        /// category's threshold.
        /// </summary>
        private static decimal Superannuation(CompanyFileDatabase database, PayrollCategory category, int employeeId, DateTime paymentDate, decimal basis, int paysPerYear, int periods)
        {
            var earlier = database.FindAll<EmployeePaymentEvent>()
                .Where(e => e.EmployeeId == employeeId && e.PaymentDate.Year == paymentDate.Year && e.PaymentDate.Month == paymentDate.Month)
                .Sum(e => e.Lines.Where(l => IsWages(l.Type)).Sum(l => l.Amount));
            if (earlier + basis < category.Threshold)
            {
                return 0;
            }
            return category.CalculationBasis == SuperannuationCalculationBasis.PercentageOfPayrollCategory
                ? Math.Round(Math.Max(0, basis - category.Exclusion) * category.CalculationBasisPercentage / 100, 2)
                : Math.Round(PerPay(category.CalculationBasisAmount, DeductionCalculationBasisPeriod.Change, paysPerYear) * periods, 2);
        }

        /// <summary>A set amount per week, fortnight or year as an amount per pay; any other basis is per pay already.</summary>
        private static decimal PerPay(decimal amount, DeductionCalculationBasisPeriod period, int paysPerYear)
        {
            switch (period)
            {
                case DeductionCalculationBasisPeriod.Week: return amount * 52 / paysPerYear;
                case DeductionCalculationBasisPeriod.Fortnight: return amount * 26 / paysPerYear;
                case DeductionCalculationBasisPeriod.Annual: return amount / paysPerYear;
                default: return amount;
            }
        }
    }
}
