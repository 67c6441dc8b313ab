namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>A service of no one kind of record, for screens that save through their container instead.</summary>
    public interface IService : IServiceBase
    {
    }
}
