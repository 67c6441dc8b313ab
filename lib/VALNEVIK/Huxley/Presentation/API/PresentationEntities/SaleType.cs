namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The layout of the sales a form is printed or e-mailed for.</summary>
    public enum SaleType
    {
        ProductSales,
        ServiceSales,
        TimeBilling,
        StockAdjustment,
        Arinvoice
    }
}
