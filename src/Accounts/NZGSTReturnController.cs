/*
 * Manages the New Zealand GST return options. It loads the stored options or creates defaulted
 * ones, then keeps the last reporting date within the range the current financial year allows.
 * Reporting periods are built as 24 month ends starting in the current fiscal year and are also
 * offered as labelled pairs for binding. Saving goes through the options service. Report
 * validation passes the record's business object to the GST report service.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Onboarding;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
	public class NZGSTReturnController : BaseControllerBusinessObject<INZGSTReturnOptionsService, INZGSTReturnOptions, UINZGSTReturnOptions>
	{
		public static readonly DateTime NZGSTChangeDate = new DateTime(2010, 10, 01);
		
		/// <summary>
		/// Stored options are used when present, and new options get defaults first. The date
		/// correction runs in both cases, so a stored date can change on load.
		/// </summary>
		public override INZGSTReturnOptions GetDataObject()
		{
		    var options = ObjectService.GetNZGSTReturnOptions();
            if(options == null){
                options = ObjectService.GetNewNZGSTReturnOptions();
                SetDefaultOptions(options);
            }
            CorrectLastReportingDate(options);
            return options;

		}

        /// <summary>
        /// Example for a year starting 1 Apr 2023: a date of 31 Jan 2023 is replaced by
        /// GetLastDayOfThisMonth of the start date. A date of 30 Jun 2025 is capped at 31 Mar 2025,
        /// which is 1 Apr 2025 less one day.
        /// </summary>
        private void CorrectLastReportingDate(INZGSTReturnOptions opt)
        {
            //GST last reporting date override for financial years that GST came into effect
            if (Context.AccountingProperties.StartOfFinancialYear > opt.LastReportingDate)
            {
                opt.LastReportingDate = Context.AccountingProperties.StartOfFinancialYear.GetLastDayOfThisMonth();
            }
            //as per IRD recommendations if a customer is in HUF, they MUST be able to file NZ GST in the new tax year
            //that starts 1 year - 1 day after the last day of the last financial year.  
            var DateStartOfNextTaxYear = Context.AccountingProperties.StartOfFinancialYear.AddYears(2).AddDays(-1);
            if (DateStartOfNextTaxYear < opt.LastReportingDate)
            {
                opt.LastReportingDate = DateStartOfNextTaxYear;
            }
        }

        protected override object SaveChangesPerformSave(object objectToSave)
		{
			var o = objectToSave as INZGSTReturnOptions;
			if (o == null)
				return null;

			return this.ObjectService.SetNZGSTReturnOptions(o);
		}

		/// <summary>
		/// Example: CurrentFiscalYear 2024 and LastFiscalMonth 3 give a start of 1 Mar 2023. The
		/// list then runs from the April 2023 month end through March 2025, one entry per month.
		/// </summary>
		public List<DateTime> GetReportingPeriods()
		{
			var list = new List<DateTime>();

			int curYr = Context.AccountingProperties.CurrentFiscalYear;
			int endMon = Context.AccountingProperties.LastFiscalMonth;
			var start = new DateTime(curYr, endMon, 1).AddYears(-1);

			// loop 1 to 24 then get utility function return last day of this month
			for (int i = 1; i <= 24; i++)
			{
				var dt = start.AddMonths(i);
				list.Add(DateUtility.GetMonthEndDay(dt.Year, dt.Month));
			}

			return list;
		}

		public List<KeyValuePair<DateTime, string>> GetReportingPeriodBindableList()
		{
			var list = new List<KeyValuePair<DateTime, string>>();
			var items = GetReportingPeriods();
			foreach (var item in items)
			{
				// Labels use the full month name and the year in the current culture, for example
				// "April 2023".
				list.Add(new KeyValuePair<DateTime, string>(item, item.ToString("MMMM yyyy")));
			}

			return list;
		}

		private void SetDefaultOptions(INZGSTReturnOptions opt)
		{
			// Skip(1) takes the second month end, which is May 2023 in the GetReportingPeriods
			// example.
			opt.LastReportingDate = GetReportingPeriods().Skip(1).FirstOrDefault();
			opt.Is13PeriodIncluded = true;
			opt.ReportingFrequency = NZGSTReportingPeriod.Monthly;
			opt.ReportingBasis = NZGSTAccountingBasis.Invoice;
		}

		public IEnumerable<IValidationResult> GetReportValidationResults()
		{
			return this.Context.CreateService<IPresentationGstSalesTaxReportsService>().Validate(((API.Base.IUIObject)this.DataRecord).BusinessObject);
		}

		/// <summary>
		/// Any reporting frequency other than NoReturn counts as registered.
		/// </summary>
		public bool IsRegistered()
		{
			return DataRecord.ReportingFrequency != NZGSTReportingPeriod.NoReturn;
		}
	}
}
