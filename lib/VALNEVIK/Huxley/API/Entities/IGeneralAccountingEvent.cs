namespace VALNEVIK.Huxley.API.Entities
{
    public interface IGeneralAccountingEvent : IBusinessEventBase
    {
    }
}
