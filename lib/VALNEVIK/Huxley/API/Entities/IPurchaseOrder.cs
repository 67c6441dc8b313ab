namespace VALNEVIK.Huxley.API.Entities
{
    public interface IPurchaseOrder : IBusinessEventBase
    {
        int? CardId { get; set; }
        int? AccountId { get; set; }
    }
}
