using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The context of the contact identifiers screen: it holds the tags being edited.</summary>
    public class IdentifierContext : UIChildContext, IUIContainerContext
    {
        private IIdentifierContainer _container;

        public IdentifierContext(IUIContext context) : base(context)
        {
        }

        /// <summary>The tags of the company file, loaded once until the container is reset.</summary>
        public IIdentifierContainer GetIdentifierContainerObject()
        {
            return _container ?? (_container = new IdentifierContainer(CreateService<ITagService>().GetAllItems()));
        }

        public void ResetContainer()
        {
            _container = null;
        }

        public ContextResetStatus ResetContainerStatus { get; set; }
    }
}
