namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>A service over records known by a number id.</summary>
    public interface IIntBusinessObjectService<T> : IBusinessObjectService<T> where T : class
    {
    }
}
