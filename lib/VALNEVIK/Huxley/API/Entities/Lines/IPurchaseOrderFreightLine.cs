namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseOrderFreightLine : IPurchaseOrderFinancialLine
    {
    }
}
