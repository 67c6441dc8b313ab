namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The action of a recurring payment that records it when due.</summary>
    public interface ICreateCashPaymentEventFromTemplateAction : ICreateFromTemplateAction
    {
    }
}
