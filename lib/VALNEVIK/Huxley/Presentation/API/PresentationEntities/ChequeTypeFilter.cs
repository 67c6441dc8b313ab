namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Which payments' cheques a cheque run lists: all, spend money payments, bill payments or pay cheques.</summary>
    public enum ChequeTypeFilter
    {
        All,
        SpendMoney,
        PayBills,
        Paycheque
    }
}
