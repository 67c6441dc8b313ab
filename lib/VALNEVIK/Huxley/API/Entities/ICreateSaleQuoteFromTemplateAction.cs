namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring sale quote that records it when due.</summary>
    public interface ICreateSaleQuoteFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
