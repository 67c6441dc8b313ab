namespace VALNEVIK.Huxley.API.Entities
{
    public interface IBuildItemEvent : IBusinessEventBase
    {
    }
}
