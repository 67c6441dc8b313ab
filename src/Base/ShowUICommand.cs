/*
 * Base for show-view commands: keeps the presenter and context passed at construction, both
 * settable later, and leaves Execute for subclasses to define.
 */
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    public abstract class ShowUICommand : IShowUICommand
    {
        #region Implementation of IShowUICommand

        public abstract void Execute();

        #endregion

        public IUIViewPresenter Presenter { get; set; }
        
        public IUIContext Context { get; set; }

        protected ShowUICommand(IUIViewPresenter presenter, IUIContext context)
        {
            Presenter = presenter;
            Context = context;
        }
    }
}
