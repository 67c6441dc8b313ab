using System;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities.Eventing;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// A screen's session that saves a container of objects in one process: the screens fill the
    /// container and answer its validation messages, then the container is saved.
    /// </summary>
    public abstract class ContainerProcessContext<TContainer> : UIContext, IUIContainerProcessContext
        where TContainer : class, IObjectContainer
    {
        protected ContainerProcessContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        protected ContainerProcessContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        protected TContainer Container { get; set; }

        public TContainer GetContainerObject()
        {
            return Container;
        }

        public void ResetContainer()
        {
            Container = null;
        }

        public SaveResult ProcessContainerObject()
        {
            var args = new SetContainerContentsArgs(Container);
            SetContainerContents?.Invoke(args);
            if (args.ValidationResults.Any())
            {
                var messages = new ProcessValidationMessageArgs(args.ValidationResults);
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }
            var saved = SaveContainer(Container);
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = saved, HasBeenEdited = true };
        }

        /// <summary>Stores the container's objects and returns the main one as saved.</summary>
        protected abstract object SaveContainer(TContainer container);
    }
}
