namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The parts of the program entitlements are listed under.</summary>
    public enum EntitlementGroup
    {
        Banking,
        Sales,
        Purchases,
        Cards,
        Payroll,
        TimeBilling,
        Reports
    }
}
