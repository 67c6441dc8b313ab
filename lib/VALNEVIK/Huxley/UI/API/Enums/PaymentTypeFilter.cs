namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>Which payments a remittance advice run lists: by how they were paid, or by whom they were paid to.</summary>
    public enum PaymentTypeFilter
    {
        All,
        Cheque,
        EFT,
        BPay,
        Bpay = BPay,
        Supplier,
        SuperFundAccount,
        TaxAgency
    }
}
