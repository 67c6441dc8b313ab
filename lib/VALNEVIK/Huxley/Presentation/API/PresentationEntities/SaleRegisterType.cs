namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public enum SaleRegisterType
    {
        Sales,
        Order,
        Quote
    }
}
