namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseOrderItemLine : IPurchaseOrderLine
    {
    }
}
