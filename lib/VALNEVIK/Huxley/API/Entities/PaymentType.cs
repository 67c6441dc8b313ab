namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The kind of a payment method.</summary>
    public enum PaymentType
    {
        None,
        Cash,
        Cheque,
        Credit,
        Debit,
        Other,
        CreditCard,
        DirectTransfer
    }
}
