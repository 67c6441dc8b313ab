/*
 * Holds the BAS reporting settings: GST reporting frequency, accounting basis, option and
 * calculation method; PAYG instalment frequency, basis and option; PAYG withholding frequency;
 * flags for simplified accounting, FBT obligations and 13-period use; and the reporting month and
 * year as short values.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    public class BASLinkOptions : IBASLinkOptions
    {
        public BASGSTReportinFreq GSTReportingFreq { get; set; }
        public BASAccountingBasis GSTAccountingBasis { get; set; }
        public BASGSTOption GSTOption { get; set; }
        public BASCalcMethod GSTCalcMethod { get; set; }
        public BASPAYGInstallmentRepFreq PAYGInstallmentRepFreq { get; set; }
        public BASAccountingBasis PAYGInstalmentAccountingBasis { get; set; }
        public BASPAYGInstalmentOption PAYGInstalmentOption { get; set; }
        public BASPAYGWithholdingFreq PAYGWithholdingFreq { get; set; }
        public bool IsSimplifiedAccountingMethod { get; set; }
        public bool HasFBTObligations { get; set; }
        public short ReportingMonth { get; set; }
        public short ReportingYear { get; set; }
        public bool Is13PeriodUsed { get; set; }
    }
}
