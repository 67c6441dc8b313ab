namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A transaction that moves money out of or into an account.</summary>
    public interface IBaseTransferEvent
    {
        int? AccountId { get; set; }
    }
}
