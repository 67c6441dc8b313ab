namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>Parts of the program that are switched on by the program's settings.</summary>
    public enum Features
    {
        EmailReceipts,
        NzSystemAdministratorEntitlements,
        ReconCompliance
    }
}
