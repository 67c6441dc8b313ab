/*
 * Members take consecutive values, from Invoice at 0 to NonTimeBilling at 22. TimeBilling aliases
 * TimeBillingInvoice at 12, while NonTimeBilled (15) and NonTimeBilling (22) are distinct values.
 * Inserting a member shifts every later value.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>What is printed for sales: the documents, their labels or their packing slips.</summary>
    public enum SalesTypesDetailed
    {
        Invoice,
        Order,
        CashSale,
        Quote,
        ItemLabel,
        OrderLabel,
        CashSaleLabel,
        QuoteLabel,
        InvoicePackingSlip,
        InvoiceOrderPackingSlip,
        CashSalePackingSlip,
        ServiceInvoice,
        TimeBillingInvoice,
        ProductInvoice,
        ProductOrder,
        NonTimeBilled,
        BackOrder,
        Pick,
        Pack,
        ARInvoice,
        ARDirectInvoice,
        InvoiceTimeBillingTimesheet,
        NonTimeBilling,
        TimeBilling = TimeBillingInvoice
    }
}
