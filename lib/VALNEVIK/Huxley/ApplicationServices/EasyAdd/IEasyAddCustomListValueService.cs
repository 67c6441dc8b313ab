using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.EasyAdd
{
    /// <summary>Adds a value to a custom list straight from the text typed into its lookup.</summary>
    public interface IEasyAddCustomListValueService : IServiceBase
    {
        ICustomListValue GetNewItem(int customListId, string name);
        ICustomListValue Insert(ICustomListValue item);
    }
}
