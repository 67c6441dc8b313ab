namespace VALNEVIK.Huxley.API.Enums
{
    public enum HasEntitlement
    {
        No = 0,
        Denied = No,
        False = No,
        Yes = 1
    }
}
