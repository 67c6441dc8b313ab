namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseOrderItemLine : IPurchaseOrderFinancialLine
    {
        decimal UnitCount { get; }
    }
}
