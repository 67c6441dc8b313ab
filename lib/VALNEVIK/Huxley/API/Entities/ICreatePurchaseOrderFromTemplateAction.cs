namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring purchase order that records it when due.</summary>
    public interface ICreatePurchaseOrderFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
