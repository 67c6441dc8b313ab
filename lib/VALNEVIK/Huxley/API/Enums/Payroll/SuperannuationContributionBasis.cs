namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>Why a superannuation contribution is paid, and what it is worked out from.</summary>
    public enum SuperannuationContributionBasis
    {
        None,
        SuperGuarantee,
        AdditionalEmployer,
        Productivity,
        NotReportable,
    }
}
