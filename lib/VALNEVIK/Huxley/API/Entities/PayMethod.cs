/*
 * Lists the ways an employee is paid; the last four names are aliases holding DebitTransfer's
 * value, so ToString may give any of those names.
 */
namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How an employee is paid.</summary>
    public enum PayMethod
    {
        Cheque,
        Cash,
        DebitTransfer,
        ElectronicPayment = DebitTransfer,
        Electronic = DebitTransfer,
        DirectDeposit = DebitTransfer,
        SplitOrManual = DebitTransfer
    }
}
