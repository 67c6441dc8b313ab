namespace VALNEVIK.Huxley.API.Entities
{
    public interface ITransferMoneyEvent : IBusinessEventBase
    {
    }
}
