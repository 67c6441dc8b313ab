namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Settings of the company file stored as named properties.</summary>
    public enum KnownCompanyProperty
    {
        RegisterForStpPhase2,
        IsStpPhase2FileFormat,
        CanCreateStp2Events,
        IsSingleTouchPayroll2019,
        ProtectSTPRegistration,
        StpRegistered,
    }
}
