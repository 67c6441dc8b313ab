using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>Called by a screen after it saved, so the screen that opened it can refresh.</summary>
    public delegate void BeginNotificationRefreshMethod(UINotificationArgs args);
}
