/*
 * Settable activity statement options. They cover the GST reporting frequency, accounting basis,
 * option and calculation method, and the PAYG instalment frequency, basis and option. They also
 * hold the PAYG withholding frequency, flags for the simplified accounting method, FBT obligations
 * and a 13-period year, and the reporting month and year as shorts.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>How the business reports GST and PAYG on its activity statements.</summary>
    public interface IBASLinkOptions
    {
        BASGSTReportinFreq GSTReportingFreq { get; set; }
        BASAccountingBasis GSTAccountingBasis { get; set; }
        BASGSTOption GSTOption { get; set; }
        BASCalcMethod GSTCalcMethod { get; set; }
        BASPAYGInstallmentRepFreq PAYGInstallmentRepFreq { get; set; }
        BASAccountingBasis PAYGInstalmentAccountingBasis { get; set; }
        BASPAYGInstalmentOption PAYGInstalmentOption { get; set; }
        BASPAYGWithholdingFreq PAYGWithholdingFreq { get; set; }
        bool IsSimplifiedAccountingMethod { get; set; }
        bool HasFBTObligations { get; set; }
        short ReportingMonth { get; set; }
        short ReportingYear { get; set; }
        bool Is13PeriodUsed { get; set; }
    }
}
