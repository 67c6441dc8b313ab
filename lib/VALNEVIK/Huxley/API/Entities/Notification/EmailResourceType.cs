namespace VALNEVIK.Huxley.API.Entities.Notification
{
    /// <summary>The kind of document an email sends.</summary>
    public enum EmailResourceType
    {
        None,
        Invoice,
        Quote,
        PurchaseOrder,
        Statement,
        Statements = Statement,
        Payslip,
        Remittance_Advice,
        Document,
        HTMLInvoiceTemplate,
        CreditCardReceiptDocument,
        EftposReceiptDocument,
        SalesInvoice,
        CustomerOrder,
        CustomerQuote,
        Undefined,
        Timesheets_Proapprover,
        ExpenseClaims_Proapprover,
        Purchase,
        PurchaseReturn,
        Sales_Order,
        Sales_Invoice,
        CheckedPurchasesPrint,
        CheckedPurchaseOrdersEmailSelect,
        CheckedPurchaseQuotesEmailSelect,
        Printing,
        Supplier_Payment_Remittance,
        Supplier_Payment_Cheque,
        Unknown,
        SendToAccountant,
    }
}
