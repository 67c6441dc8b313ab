namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring sale quote that reminds the user to record it when due.</summary>
    public interface IPromptUserToCreateSaleQuoteFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
