using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The service of the stock pools items are kept in at each location.</summary>
    public interface IIntInventoryPoolService : IServiceBase
    {
    }
}
