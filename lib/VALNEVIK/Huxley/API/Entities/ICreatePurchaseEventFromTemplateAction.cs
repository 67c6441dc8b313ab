namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring purchase that records it when due.</summary>
    public interface ICreatePurchaseEventFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
