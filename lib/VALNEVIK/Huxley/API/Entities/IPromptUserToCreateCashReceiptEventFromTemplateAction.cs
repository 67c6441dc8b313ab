namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring receipt that reminds the user to record it when due.</summary>
    public interface IPromptUserToCreateCashReceiptEventFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
