namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>
    /// The sequential id of the action a recurring schedule records with: each kind of transaction
    /// has an odd id for recording by itself and the next even id for reminding the user.
    /// </summary>
    public enum ActionTemplateType
    {
        None = 0,
        PurchaseBillTemplate = 1,
        PurchaseOrderTemplate = 3,
        PurchaseQuoteTemplate = 5,
        CreateSaleEventFromSaleEventTemplate = 7,
        CreateSaleOrderFromSaleOrderTemplate = 9,
        CreateSaleQuoteFromSaleQuoteTemplate = 11,
        SaleItem = 21,
        SaleService = 22,
        SaleTimeBilling = 23
    }
}
