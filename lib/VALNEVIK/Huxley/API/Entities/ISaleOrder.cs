namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISaleOrder : IBusinessEventBase
    {
    }
}
