/*
 * OpenBill aliases Open at 0; CreditToReceive is 2 and ReceivedInFull is 3.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public enum PurchaseRegisterStatus
    {
        Open,
        Closed,
        CreditToReceive,
        ReceivedInFull,
        OpenBill = Open
    }
}
