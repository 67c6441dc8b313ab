using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>
    /// A context that saves a whole container of objects in one process: controllers fill the
    /// container when asked and hear of its success.
    /// </summary>
    public interface IUIContainerProcessContext : IUIContainerContext
    {
        event Action<IUISetContainerContextsArgs> SetContainerContents;
        event Action<NotificationArgs> ProcessContainerSuccess;
        event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;
        SaveResult ProcessContainerObject();
    }
}
