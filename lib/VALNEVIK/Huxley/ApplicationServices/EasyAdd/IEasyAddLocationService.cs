using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.EasyAdd
{
    /// <summary>Adds a location straight from the location ID typed into its lookup.</summary>
    public interface IEasyAddLocationService : IServiceBase
    {
        ILocation GetNewItem(string identifier, string name);
        ILocation Insert(ILocation item);
    }
}
