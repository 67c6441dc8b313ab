namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>Which group of linked accounts the linked accounts screen opens on.</summary>
    public enum LinkedAccountsFormLoadType
    {
        Banking,
        Sales,
        Purchases,
        Payroll,
    }
}
