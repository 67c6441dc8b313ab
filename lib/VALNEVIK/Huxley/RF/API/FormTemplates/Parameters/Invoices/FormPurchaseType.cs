namespace VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices
{
    /// <summary>The layout of a purchase form: item lines, service lines, or either.</summary>
    public enum FormPurchaseType
    {
        Item,
        Service,
        Both,
        Spend
    }
}
