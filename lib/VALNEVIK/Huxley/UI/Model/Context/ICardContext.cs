using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of a card screen.</summary>
    public interface ICardContext : IUIContext
    {
        ICardContainer GetContainerObject();
    }
}
