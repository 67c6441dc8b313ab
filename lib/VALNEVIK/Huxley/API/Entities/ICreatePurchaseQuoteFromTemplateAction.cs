namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring purchase quote that records it when due.</summary>
    public interface ICreatePurchaseQuoteFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
