namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring receipt that records it when due.</summary>
    public interface ICreateCashReceiptEventFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
