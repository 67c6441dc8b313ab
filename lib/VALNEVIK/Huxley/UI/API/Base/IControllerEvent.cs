/*
 * Two forms of the reversal-mode flag: a non-generic one holding only the flag, and a generic
 * root-entity controller that can also load a reversal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IControllerEvent
    {
        bool InReversalMode { get; set; }
    }

    public interface IControllerEvent<TUIEntList, TUIEnt> : IControllerRootEntity<TUIEntList, TUIEnt>
    {
        bool InReversalMode { get; set; }
        void LoadReversal();
    }
}
