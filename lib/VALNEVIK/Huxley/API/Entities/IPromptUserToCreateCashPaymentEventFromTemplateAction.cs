namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring payment that reminds the user to record it when due.</summary>
    public interface IPromptUserToCreateCashPaymentEventFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
