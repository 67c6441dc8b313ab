namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring sale that records it when due.</summary>
    public interface ICreateSaleEventFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
