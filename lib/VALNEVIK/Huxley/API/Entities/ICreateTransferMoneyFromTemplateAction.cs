namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring transfer of money that records it when due.</summary>
    public interface ICreateTransferMoneyFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
