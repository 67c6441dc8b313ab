namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring general journal that reminds the user to record it when due.</summary>
    public interface IPromptUserToCreateGeneralAccountingEventFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
