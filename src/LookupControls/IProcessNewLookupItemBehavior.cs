/*
 * Processes a newly entered identifier with a refresh method; the valueChanged callback is
 * optional and defaults to null.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    public interface IProcessNewLookupItemBehavior
    {
        void Process(string newIdentifier, BeginNotificationRefreshMethod refreshMethod, Action<object, string> valueChanged = null);
    }
}
