namespace VALNEVIK.Huxley.API.Entities
{
    public interface IPurchaseOrder : IBusinessEventBase
    {
    }
}
