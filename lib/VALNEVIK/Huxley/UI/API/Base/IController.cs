/*
 * Contract for a screen controller. It is initialised with a UI context, optionally with entity
 * info, and can be re-initialised with new entity info. It reports IsInitialised, exposes the
 * product profile and code, and is disposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IController : IDisposable
    {
        void InitializeController(IUIContext context);
        void InitializeController(IUIContext context, EntityInfo entityInfo);
        void ReinitializeController(EntityInfo eInfo);
        bool IsInitialised { get; }
        EntityInfo EntInfo { get; }
        IUIContext Context { get; }
        Func<Exception, bool> DefaultExceptionHandler { get; set; }
        bool HandlePerformActionException(Exception exception);
    IUIProductProfile ProductProfile { get; }
    ProductCode ProductCode { get; }
    }
}
