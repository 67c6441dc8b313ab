/*
 * Contract for discarding an online company file's local changes, with two flags reporting what
 * happened to its sync file.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public interface IDiscardLocalChangesHelper
    {
        bool SyncFileRemoved { get; }

        bool SyncFileMovedToRecovered { get; }

        void Do(Guid onlineCompanyFileId, bool copySyncToRecovered = true);
    }
}
