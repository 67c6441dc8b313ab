/*
 * The two ways a bill search in FindTransactionsSearchFilter is keyed: by number or by date.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.FindTransactions
{
    public enum BillSearchTypes
    {
        Number,
        Date
    }
}
