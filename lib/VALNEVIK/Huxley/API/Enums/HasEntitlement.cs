namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Whether a user holds an entitlement.</summary>
    public enum HasEntitlement
    {
        No = 0,
        Denied = No,
        False = No,
        Yes = 1
    }
}
