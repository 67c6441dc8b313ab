namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public enum PurchaseRegisterType
    {
        Bill,
        Order,
        Quote,
        Receipt
    }
}
