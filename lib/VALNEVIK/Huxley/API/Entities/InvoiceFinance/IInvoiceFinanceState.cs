namespace VALNEVIK.Huxley.API.Entities.InvoiceFinance
{
    /// <summary>What the invoice finance provider offers the signed-in user of an online file.</summary>
    public interface IInvoiceFinanceState
    {
    }
}
