namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring sale order that reminds the user to record it when due.</summary>
    public interface IPromptUserToCreateSaleOrderFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
