/*
 * Defines the contract for checking a company file back in, either from a local file or by an
 * online file's id, with each overload returning a CheckinResults asynchronously. Also defines
 * factory delegates that build the check-in coordinator, the check-in/out helper and the
 * discard-local-changes helper from their collaborators.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Sync;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Model.Facades.Sync;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.Services.Core;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Huxley.ClientApplicationServices.Base;
using Huxley.Sync.Client;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Controllers.Application;
using VALNEVIK.Huxley.UI.Model.Facades;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public interface ICheckInCompanyFileCoordinator
    {
        Task<CheckinResults> CheckInAsync(IUICompanyFile localCompanyFile);

        Task<CheckinResults> CheckInAsync(Guid onlineCompanyFileId);
    }

    /// <summary>
    /// Takes every collaborator as an argument, including a TaskScheduler for UI work, so the
    /// caller decides which instances the coordinator receives.
    /// </summary>
    public delegate ICheckInCompanyFileCoordinator CheckInCompanyFileCoordinatorFactory(
        IMessageBoxAlert messageBoxAlert,
        IUIApplication uiApplication,
        ISyncLinkCreationService syncLinkService,
        ISyncFileOperations syncFileOperations,
        IUIViewPresenter uiViewPresenter,
        IDiscardLocalChangesHelper discardLocalChangesHelper,
        TaskScheduler uiTaskScheduler);

    /// <summary>
    /// Binds a helper to one company file and one UI context at creation time.
    /// </summary>
    public delegate ICheckInOutHelper CheckInOutHelperFactory(IUICompanyFile uiCompanyFile, IUIContext uiContext);

    public delegate IDiscardLocalChangesHelper DiscardLocalChangesHelperFactory(ISyncFileOperations syncFileOperations, ISyncLinkCreationService syncLinkService);
}
