/*
 * Builds the services a company-file check-in needs and starts the check-in for one file. The sync
 * link service is created once and shared by both the discard-local-changes helper and the
 * coordinator, so they work against the same instance.
 */
using System;
using System.Threading.Tasks;
using Huxley.Sync.Client;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public static class CheckInCompanyFileHelper
    {
        /// <summary>
        /// The outer task finishes when the check-in finishes, and its result is the finished inner
        /// task, so callers read success, faults or cancellation from that inner task.
        /// </summary>
        public static Task<Task<CheckinResults>> CheckInCompanyFile(
            IUIViewPresenter uiViewPresenter,
            IUIContext context,
            DiscardLocalChangesHelperFactory discardLocalChangesHelperFactory,
            CheckInCompanyFileCoordinatorFactory checkInCompanyFileCoordinatorFactory,
            IMessageBoxAlert messageBoxAlert,
            IUIApplication uiApplication,
            TaskScheduler taskScheduler,
            ISyncFileOperations syncFileOperations,
            Guid companyFileId)
        {
            // Created with the boolean argument true; the same instance is passed to both
            // factories below.
            var syncLinkCreationService = context.CreateService<ISyncLinkCreationService>(true);

            var discardLocalChangesHelper = discardLocalChangesHelperFactory(syncFileOperations, syncLinkCreationService);
            var checkInCompanyFileCoordinator = checkInCompanyFileCoordinatorFactory(messageBoxAlert, uiApplication, syncLinkCreationService, syncFileOperations, uiViewPresenter, discardLocalChangesHelper, taskScheduler);
            // ContinueWith returns the antecedent task itself, so an exception in the check-in
            // stays inside the inner task rather than faulting the outer one.
            return checkInCompanyFileCoordinator.CheckInAsync(companyFileId)
                                                .ContinueWith(task => task);
        }
    }
}
