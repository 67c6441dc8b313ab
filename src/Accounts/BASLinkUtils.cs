/*
 * Holds one static helper that overwrites the given BAS options with fixed defaults: monthly
 * cash-basis GST, annual PAYG instalments after lodgment and quarterly withholding.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BASLinkUtils
    {
        /// <summary>
        /// Set BAS options to default.
        /// </summary>
        public static void SetDefaultsOnBASLinkOptions(IBASLinkOptions blo)
        {
            // Every listed field is overwritten, so earlier choices on blo are lost.
            blo.GSTReportingFreq = BASGSTReportinFreq.Monthly;
            blo.GSTAccountingBasis = BASAccountingBasis.Cash;
            blo.GSTOption = BASGSTOption.GSTPlusCreditAdjust;
            blo.GSTCalcMethod = BASCalcMethod.Standard;
            blo.PAYGInstallmentRepFreq = BASPAYGInstallmentRepFreq.AnnuallyAfterLodgment;
            blo.PAYGInstalmentAccountingBasis = BASAccountingBasis.Cash;
            blo.PAYGInstalmentOption = BASPAYGInstalmentOption.StandardCalcMethod;
            blo.PAYGWithholdingFreq = BASPAYGWithholdingFreq.Quarterly;
        }
    }
}
