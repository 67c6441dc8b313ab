/*
 * Contract for performing or cancelling an action on an entity, with progress reported through a
 * percent-complete handler.
 */
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.VersionIndependent.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.BackupRestore
{
    public interface IReportProgressController
    {
        void PerformAction(EntityInfo eInfo, PercentCompleteEventHandler percentComplete);
        void CancelAction(EntityInfo eInfo, PercentCompleteEventHandler percentComplete);
    }
}
