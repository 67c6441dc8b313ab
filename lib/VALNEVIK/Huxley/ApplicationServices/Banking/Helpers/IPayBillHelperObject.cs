namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>A payment to a supplier started from another screen (such as the bank register): the amount paid out of the account to the card.</summary>
    public interface IPayBillHelperObject : IHelperObject
    {
    }
}
