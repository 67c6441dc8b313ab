/*
 * Declares the currency list screen's container, the UI cache and the container process.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ICurrencyListContext : IUIContext, IUIContainerProcessContext
    {
        IUICache Cache { get; }
        ICurrencyListContainer GetContainerObject();
    }
}
