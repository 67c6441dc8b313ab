namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The kind of payments whose remittance advices a run sends or prints.</summary>
    public enum PrintAdvicesEmailPaymentTypeFilter
    {
        All,
        BPay,
        Cheque,
        EFT
    }
}
