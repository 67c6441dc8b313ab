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

        /// <summary>The container the screens fill for a save: the loaded one unless the context makes a fresh one.</summary>
        protected virtual TContainer ContainerToProcess()
        {
            return Container;
        }

        public SaveResult ProcessContainerObject()
        {
            var container = ContainerToProcess();
            var args = new SetContainerContentsArgs(container);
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
            var saved = SaveContainer(container);
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = saved, HasBeenEdited = true };
        }

        /// <summary>Stores the container's objects and returns the main one as saved.</summary>
        protected abstract object SaveContainer(TContainer container);
    }
}
