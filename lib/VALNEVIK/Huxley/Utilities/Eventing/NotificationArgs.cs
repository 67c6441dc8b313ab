/*
 * Event arguments that carry one flag, EntityChanged, which is set in the constructor and
 * read-only after.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.Utilities.Eventing
{
    public class NotificationArgs : EventArgs
    {
        public NotificationArgs(bool entityChanged)
        {
            EntityChanged = entityChanged;
        }

        public bool EntityChanged { get; }
    }
}
