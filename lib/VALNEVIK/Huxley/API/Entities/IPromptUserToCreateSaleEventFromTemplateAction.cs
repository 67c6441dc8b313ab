namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring sale that reminds the user to record it when due.</summary>
    public interface IPromptUserToCreateSaleEventFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
