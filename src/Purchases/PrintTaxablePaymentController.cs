/*
 * Drives the taxable payments settings screen. It seeds a new settings record, resets it or fills
 * it from company data, sets its financial year and offers the years a user may pick. It then
 * hands the finished record to the contractor payments service, which returns the ATO file content
 * as a string.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.ReadRepositories;
using VALNEVIK.Huxley.Presentation.API.Reporting.ContractorPayments;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Facades.Purchases;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
	public class PrintTaxablePaymentController : BaseControllerBusinessObject<ITaxablePaymentSettings, UITaxablePaymentSettings>
	{
		public string GenerateATOFileContent()
		{
			IContractorPaymentsService service = Context.CreateService<IContractorPaymentsService>();
			IUIProductProfile    productProfile = Context.ProductProfile;
			// The software identifier joins the provider resource text and the localised product
			// code with a single space.
			string softwareIdentifier = $"{Languages.Application_Provider} {productProfile.ProductCode.GetLocalisedText(productProfile)}";

			return service.GenerateATOFileContent(softwareIdentifier, DataRecord.BusinessObject);
		}
  
		public override ITaxablePaymentSettings GetNewItem()
		{
			return new TaxablePaymentSettings();
		}

		public void ReinjectResetData()
		{
			ResetData();
		}

		public void SetDefaultCompanyInformation()
		{
			DataRecord.InitializeFromCompanyRecord();
		}
        
		public void SetFinancialYear(int financialYear)
		{
			DataRecord.BusinessObject.FinancialYear = financialYear;
		}

		public IList<KeyValuePair<int, string>> GetValidFinancialYearRange(out int selectedIndex)
		{
			List<KeyValuePair<int, string>> validYearRange = new List<KeyValuePair<int, string>>();
			validYearRange.Add(new KeyValuePair<int, string>(2013, 2013.ToString()));
            
			// The list always starts at 2013 and runs to one past the current fiscal year. With a
			// current fiscal year of 2020 it holds 2013 to 2021, and the index below is 2021 -
			// 2013 - 1 = 7, which is the entry for 2020.
			int todayFiscalYear = Context.AccountingProperties.CurrentFiscalYear + 1;
			for (int i = 2014; i <= todayFiscalYear; i++)
			{
				validYearRange.Add(new KeyValuePair<int, string>(i, i.ToString()));
			}

			// When todayFiscalYear is 2013 or less, the loop adds nothing and the list holds only
			// 2013, so the index falls back to 0.
			selectedIndex = (todayFiscalYear > 2013) ? todayFiscalYear - 2013 - 1 : 0;
			return validYearRange;
		}
	}
}
