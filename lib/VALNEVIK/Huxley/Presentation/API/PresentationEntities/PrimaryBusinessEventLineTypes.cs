/*
 * Values run from None at 0 to ManageTransferAccountTransactionPurge at 6, unlike the same names
 * in WindowID, which are 18 and 19.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public enum PrimaryBusinessEventLineTypes
    {
        None,
        SaleInvoice,
        PurchaseBill,
        BankDeposit,
        SubscriptionFee,
        ManageTransferAccountTransaction,
        ManageTransferAccountTransactionPurge
    }
}
