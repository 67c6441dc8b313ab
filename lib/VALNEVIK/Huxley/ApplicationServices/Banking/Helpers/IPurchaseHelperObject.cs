namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>A purchase paid as it is made, started from another screen (such as the bank register): the supplier, the amount paid out of the account and the line it is bought on.</summary>
    public interface IPurchaseHelperObject : ILineHelperObject
    {
    }
}
