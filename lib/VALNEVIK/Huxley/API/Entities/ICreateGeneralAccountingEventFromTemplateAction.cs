namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring general journal that records it when due.</summary>
    public interface ICreateGeneralAccountingEventFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
