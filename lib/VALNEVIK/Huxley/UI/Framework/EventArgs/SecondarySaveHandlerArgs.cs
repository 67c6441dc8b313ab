/*
 * Event data for a secondary save: the saved object, fixed at construction, and an ExecutedOk flag
 * that the handler sets, which stays false until then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Framework.EventArgs
{
    public class SecondarySaveHandlerArgs : System.EventArgs
    {
        public SecondarySaveHandlerArgs(IUIObject savedObject)
        {
            SavedObject = savedObject;
        }

        public IUIObject SavedObject { get; }
        public bool ExecutedOk { get; set; }
    }
}
