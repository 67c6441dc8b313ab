/*
 * Holds the fixed single touch payroll category choices offered for each kind of payroll category,
 * with Stp2 lists kept alongside the originals. Every property is expression-bodied, so each read
 * builds a new list; a caller may sort, filter or add to what it gets without touching what any
 * other caller sees, at the cost of an allocation per read.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The single touch payroll categories that may be chosen for each kind of payroll category.</summary>
    public static class StpCategoryGroups
    {
        /// <summary>
        /// Seventeen entries with NotReportable last, so a picker built from it ends with that
        /// choice.
        /// </summary>
        public static List<STPCategory> StpWages => new List<STPCategory>
        {
            STPCategory.GrossPayments, STPCategory.AllowanceCar, STPCategory.AllowanceTransport, STPCategory.AllowanceLaundry,
            STPCategory.AllowanceMeals, STPCategory.AllowanceTravel, STPCategory.AllowanceOther, STPCategory.CdepPayments,
            STPCategory.ExemptForeignEmploymentIncome, STPCategory.LumpSumA, STPCategory.LumpSumB, STPCategory.LumpSumD,
            STPCategory.LumpSumE, STPCategory.EtpComponentARemoval, STPCategory.EtpComponentBRemoval, STPCategory.EtpComponentCounted,
            STPCategory.NotReportable,
        };

        /// <summary>
        /// Every StpWages entry plus PaidLeave, OvertimePayments, BonusesAndCommissions,
        /// DirectorsFees, SalarySacrificeOther and LumpSumW, 23 entries in all, with the shared
        /// entries in the same relative order.
        /// </summary>
        public static List<STPCategory> Stp2Wages => new List<STPCategory>
        {
            STPCategory.GrossPayments, STPCategory.PaidLeave, STPCategory.OvertimePayments, STPCategory.BonusesAndCommissions,
            STPCategory.DirectorsFees, STPCategory.AllowanceCar, STPCategory.AllowanceTransport, STPCategory.AllowanceLaundry,
            STPCategory.AllowanceMeals, STPCategory.AllowanceTravel, STPCategory.AllowanceOther, STPCategory.CdepPayments,
            STPCategory.SalarySacrificeOther, STPCategory.ExemptForeignEmploymentIncome, STPCategory.LumpSumA, STPCategory.LumpSumB,
            STPCategory.LumpSumD, STPCategory.LumpSumE, STPCategory.LumpSumW, STPCategory.EtpComponentARemoval,
            STPCategory.EtpComponentBRemoval, STPCategory.EtpComponentCounted, STPCategory.NotReportable,
        };

        public static List<STPCategory> StpDeductions => new List<STPCategory>
        {
            STPCategory.DeductionUnionFees, STPCategory.DeductionWorkplaceGiving, STPCategory.NotReportable,
        };

        /// <summary>
        /// Adds the two child support deductions to the StpDeductions choices, still ahead of
        /// NotReportable.
        /// </summary>
        public static List<STPCategory> Stp2Deductions => new List<STPCategory>
        {
            STPCategory.DeductionUnionFees, STPCategory.DeductionWorkplaceGiving, STPCategory.DeductionChildSupportDeduction,
            STPCategory.DeductionChildSupportGarnishee, STPCategory.NotReportable,
        };

        /// <summary>
        /// Has no NotReportable entry, so a tax category picked from this list always reports as
        /// one of the two withholding categories.
        /// </summary>
        public static List<STPCategory> StpTaxes => new List<STPCategory>
        {
            STPCategory.PaygWithholding, STPCategory.EtpTaxWithholding,
        };

        public static List<STPCategory> StpNotReportable => new List<STPCategory> { STPCategory.NotReportable };

        /// <summary>
        /// Offers only SuperannuationGuarantee, so a guarantee category picked from it cannot be
        /// set not reportable; Stp2SuperGuaranteeResc widens that choice to three.
        /// </summary>
        public static List<STPCategory> StpSuperGuarantee => new List<STPCategory> { STPCategory.SuperannuationGuarantee };

        public static List<STPCategory> StpSuperEmployerAdditional => new List<STPCategory>
        {
            STPCategory.ReportableEmployerSuperannuationContributions, STPCategory.NotReportable,
        };

        /// <summary>
        /// Same single entry as StpNotReportable, but each property returns its own new list.
        /// </summary>
        public static List<STPCategory> StpSuperProductivity => new List<STPCategory> { STPCategory.NotReportable };

        /// <summary>
        /// Same entries, in the same order, as StpSuperEmployerAdditional.
        /// </summary>
        public static List<STPCategory> StpSuperSalarySacrifice => new List<STPCategory>
        {
            STPCategory.ReportableEmployerSuperannuationContributions, STPCategory.NotReportable,
        };

        public static List<STPCategory> Stp2SuperGuaranteeResc => new List<STPCategory>
        {
            STPCategory.SuperannuationGuarantee, STPCategory.ReportableEmployerSuperannuationContributions, STPCategory.NotReportable,
        };

        /// <summary>
        /// Puts SalarySacrificeSuperannuation ahead of the two entries StpSuperSalarySacrifice
        /// already offers.
        /// </summary>
        public static List<STPCategory> Stp2SuperSalarySacrifice => new List<STPCategory>
        {
            STPCategory.SalarySacrificeSuperannuation, STPCategory.ReportableEmployerSuperannuationContributions, STPCategory.NotReportable,
        };
    }
}
