/*
 * A UI model bound to a context and a business object. It validates, raises property changes,
 * tracks changes with IsDirty and ResetIsDirty, and reports cleanup through HasCleanupFired. The
 * generic form retypes BusinessObject as T and lets one be injected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUIObject : IUIContextInjector, IUIValidatable, IUIPropertyChanged, INotifyPropertyChanged
    {
        IUIContext Context { get; }
        void SetValidator(IValidator validator);
        void Cleanup();
        bool HasCleanupFired { get; }
        bool IsDirty { get; }
        void ResetIsDirty();
        bool CanPerformSave { get; }
        object GetBusinessObject();
        object BusinessObject { get; }
        int? GetIdentity();
    }

    /// <summary>A UI model over one business object.</summary>
    public interface IUIObject<T> : IUIObject
    {
        new T BusinessObject { get; }
        void InjectBusinessObject(T businessObject);
    }
}
