/*
 * Event data naming the set types that were refreshed. The constructor copies the given sequence
 * into a new list, so a null sequence throws.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>Tells lookups which sets of records were refreshed.</summary>
    public class CacheRefreshEventArgs : EventArgs
    {
        public CacheRefreshEventArgs(IEnumerable<SetType> changeSet)
        {
            ChangeSet = new List<SetType>(changeSet);
        }

        public IList<SetType> ChangeSet { get; }
    }
}
