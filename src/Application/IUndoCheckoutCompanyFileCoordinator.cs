/*
 * Contract for undoing a company file check-out, created through a factory delegate that takes the
 * UI application, a sync link creation service and sync file operations.
 */
using System;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using Huxley.Sync.Client;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public delegate IUndoCheckoutCompanyFileCoordinator UndoCheckoutCompanyFileCoordinatorFactory(
        IUIApplication uiApplication, ISyncLinkCreationService syncLinkService, ISyncFileOperations syncFileOperations);

    public interface IUndoCheckoutCompanyFileCoordinator
    {
        /// <summary>
        /// Undo checked out for the companyfile
        /// </summary>
        /// <param name="onlineCompanyFileId">the OnlineCompanyFileId</param>
        /// <param name="undoOnlineFile">default to true</param>
        bool UndoCheckout(Guid onlineCompanyFileId, bool undoOnlineFile = true);

        /// <summary>
        /// Permission check keyed by company file id, kept separate from UndoCheckout so it can be
        /// asked on its own.
        /// </summary>
        bool CheckUserCanUndoCheckout(Guid companyFileId);
    }
}
