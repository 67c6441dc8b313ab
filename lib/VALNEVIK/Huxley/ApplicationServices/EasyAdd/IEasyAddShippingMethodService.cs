using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.EasyAdd
{
    /// <summary>Adds a shipping method straight from the text typed into its lookup.</summary>
    public interface IEasyAddShippingMethodService : IServiceBase
    {
        IShippingMethod GetNewItem(string description);
        IShippingMethod Insert(IShippingMethod item);
    }
}
