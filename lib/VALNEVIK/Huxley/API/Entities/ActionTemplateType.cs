namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The kind of transaction a recurring schedule's action records.</summary>
    public enum ActionTemplateType
    {
        None,
        CreateSaleEventFromSaleEventTemplate,
        CreateSaleOrderFromSaleOrderTemplate,
        CreateSaleQuoteFromSaleQuoteTemplate,
        PurchaseBillTemplate,
        PurchaseOrderTemplate,
        PurchaseQuoteTemplate
    }
}
