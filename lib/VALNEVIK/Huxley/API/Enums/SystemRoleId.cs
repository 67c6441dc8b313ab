namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The roles every company file has; None for a role its users made.</summary>
    public enum SystemRoleId
    {
        None,
        Administrator,
        SystemAdministrator,
        Accounting,
        AccessPanel,
        Restricted
    }
}
