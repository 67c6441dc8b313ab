namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring purchase that reminds the user to record it when due.</summary>
    public interface IPromptUserToCreatePurchaseEventFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
