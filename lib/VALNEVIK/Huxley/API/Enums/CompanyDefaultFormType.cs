namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The kinds of form a company sets a default for.</summary>
    public enum CompanyDefaultFormType
    {
        Invoice,
        PurchaseOrder,
        Shipper,
        CustomerStatement,
        SupplierStatement,
        CustomerPayment,
        SupplierPayment,
        CustomerCredit,
        SupplierCredit,
        Quote,
        CustomerReceivable,
        CustomerReceipt,
        SupplierReceivable,
        SupplierReceipt,
        TransactionJournal,
        BanktoBankTransfer,
        SpendMoney,
        ReceiveMoney,
        CustomerPaymentWithInvoice,
        SupplierPaymentWithBill,
        CustomerReceiptWithInvoice,
        SupplierReceiptWithBill,
        CustomerCreditWithInvoice,
        ProfessionalInvoice,
        ServiceInvoice,
        ProductInvoice,
        ItemsAndHoursInvoice
    }
}
