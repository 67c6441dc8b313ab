namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>Whether a superannuation fund is a regulated (APRA) fund, chosen from the product list, or a self-managed fund.</summary>
    public enum SuperannuationFundType
    {
        APRA,
        SelfManaged,
        Industry_0 = APRA
    }
}
