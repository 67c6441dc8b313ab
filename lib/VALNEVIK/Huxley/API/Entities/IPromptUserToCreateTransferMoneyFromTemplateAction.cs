namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring transfer of money that reminds the user to record it when due.</summary>
    public interface IPromptUserToCreateTransferMoneyFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
