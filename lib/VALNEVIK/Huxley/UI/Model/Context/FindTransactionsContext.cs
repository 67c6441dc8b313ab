/*
 * Keeps one find-transactions container per session. The container is created empty on first
 * request and returned again until ResetContainer drops it.
 */
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of a find-transactions screen; its container is loaded once and kept until reset.</summary>
    public class FindTransactionsContext : UIContext, IFindTransactionsContext, IUIContainerContext<IFindTransactionsContainer>
    {
        /// <summary>
        /// Null until first requested and again after ResetContainer.
        /// </summary>
        private IFindTransactionsContainer _container;

        public FindTransactionsContext(IUIContext session) : base(session)
        {
        }

        public IFindTransactionsContainer GetContainerObject()
        {
            // The same instance is returned on every call, so changes the screen makes to it
            // persist until the reset.
            return _container ?? (_container = new FindTransactionsContainer());
        }

        public void ResetContainer()
        {
            // The next GetContainerObject call creates a fresh, empty container.
            _container = null;
        }
    }
}
