/*
 * The two ways an invoice search in FindTransactionsSearchFilter is keyed: by number or by date.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.FindTransactions
{
    public enum InvoiceSearchTypes
    {
        Number,
        Date
    }
}
