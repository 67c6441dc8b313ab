namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>A sale paid as it is made, started from another screen (such as the bank register): the customer, the amount received into the account and the line it is sold on.</summary>
    public interface ISaleHelperObject : ILineHelperObject
    {
    }
}
