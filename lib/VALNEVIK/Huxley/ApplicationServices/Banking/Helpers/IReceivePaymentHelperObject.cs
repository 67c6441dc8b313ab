namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>A customer's payment started from another screen (such as the bank register): the amount received into the account from the card.</summary>
    public interface IReceivePaymentHelperObject : IHelperObject
    {
    }
}
