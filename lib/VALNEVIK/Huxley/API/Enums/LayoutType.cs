namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The layout of a sale or purchase, or of the form it is printed on.</summary>
    public enum LayoutType
    {
        None,
        NotSet,
        NotApplicable,
        Unknown,
        Custom,
        DataPro,
        Hybrid,
        Item,
        ItemInvoice,
        /// <summary>A bill's and a quote's name for the Item layout of orders, whose freight line they carry too; the values after it keep their numbers.</summary>
        Items = Item,
        ItemsInvoice = ItemInvoice + 2,
        Miscellaneous,
        Payment,
        ProductInvoice,
        ProductSales,
        Professional,
        ProfessionalInvoice,
        Purchases,
        Separated,
        Service,
        ServiceAndItemInvoice,
        ServiceInvoice,
        ServiceSales,
        Simple,
        Spend,
        StockAdjustment,
        TimeBilling,
        Timesheet,
        /// <summary>A purchase quote's name for the Service layout: an order made of the quote keeps its layout.</summary>
        Standard = Service,
        Misc = Miscellaneous,
        Some = Miscellaneous,
        Timebilling = TimeBilling
    }
}
