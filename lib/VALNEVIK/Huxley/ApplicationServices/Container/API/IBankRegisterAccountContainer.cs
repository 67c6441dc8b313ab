namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The next numbers of the account the register shows: its next cheque, and the next receipt.</summary>
    public interface IBankRegisterAccountContainer
    {
        int AccountId { get; }
        string LastEventIdCashPayment { get; }
        string LastEventIdCashReceipt { get; }
    }
}
