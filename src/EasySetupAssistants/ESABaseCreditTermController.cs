/*
 * Fills the record's customer and supplier credit terms, tax codes, price level, card tax-code
 * flags and credit limits from a preferences object right after the base class creates the record.
 * The source is the first entry of EntInfo.Parameters when any are given, otherwise the context's
 * company preferences, and nothing is copied when that source is not a UICompanyPreferences.
 */
using System.Linq;
using VALNEVIK.Huxley.UI.Controllers.Setup;
using VALNEVIK.Huxley.UI.Framework.Setup;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants
{
    public class ESABaseCreditTermController : PreferencesCreditTermsController
    {
        public int DefaultCustomerFreightTaxCodeId { get; set; }
        public int DefaultCustomerTaxStatusTaxCodeId { get; set; }

        public int DefaultSupplierFreightTaxCodeId { get; set; }
        public int DefaultSupplierTaxStatusTaxCodeId { get; set; }

        protected override void OnAfterDataRecordCreated(UICompanyPreferences dataRecord)
        {
            base.OnAfterDataRecordCreated(dataRecord);
            // Runs after the base call so DataRecord already exists when the values are copied
            // onto it.
            UpdateDataRecordWithParameters();
        }

        public void UpdateDataRecordWithParameters()
        {
            var param = Context.CompanyPreferences as UICompanyPreferences;

            //Update companyParam if there is any parameters
            if (EntInfo.Parameters.Count() != 0)
                param = EntInfo.Parameters[0] as UICompanyPreferences;

            if (param == null)
                return;
            
            // Set only once a source has been found, before any field is copied.
            BasedOnPreferencesParameter = true;

            DataRecord.CustomerCreditTerms = param.CustomerCreditTerms;
            DataRecord.DefaultCustomerPriceLevelId = param.DefaultCustomerPriceLevelId;
            DataRecord.DefaultCustomerTaxStatusTaxCodeId = param.DefaultCustomerTaxStatusTaxCodeId;
            DataRecord.CustomerUseCardTaxCode = param.CustomerUseCardTaxCode;
            DataRecord.DefaultCustomerFreightTaxCodeId = param.DefaultCustomerFreightTaxCodeId;
            DataRecord.DefaultCreditLimitCustomer = param.DefaultCreditLimitCustomer;


            DataRecord.SupplierCreditTerms = param.SupplierCreditTerms;
            DataRecord.DefaultSupplierTaxStatusTaxCodeId = param.DefaultSupplierTaxStatusTaxCodeId;
            DataRecord.VendorUseCardTaxCode = param.VendorUseCardTaxCode;
            DataRecord.DefaultSupplierFreightTaxCodeId = param.DefaultSupplierFreightTaxCodeId;
            DataRecord.DefaultCreditLimitSupplier = param.DefaultCreditLimitSupplier;
           
        }

    }
}
