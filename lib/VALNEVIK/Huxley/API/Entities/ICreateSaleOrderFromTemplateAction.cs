namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring sale order that records it when due.</summary>
    public interface ICreateSaleOrderFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
