namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>Why a termination payment is made; each kind has its own set of ETP codes.</summary>
    public enum EtpBenefitType
    {
        ArmsLengthTermination,
        CashOut,
        GenuineRedundancy,
        InvalidityOrEarlyRetirementScheme,
    }
}
