/*
 * A resettable container with a settable reset status; the generic form also returns the contained
 * object as T.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUIContainerContext
    {
        void ResetContainer();
        ContextResetStatus ResetContainerStatus { get; set; }
    }

    public interface IUIContainerContext<T> : IUIContainerContext
    {
        T GetContainerObject();
    }
}
