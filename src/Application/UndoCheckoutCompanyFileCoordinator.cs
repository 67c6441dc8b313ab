/*
 * Runs the undo-checkout flow the user sees. It optionally undoes the checkout on the cloud
 * service, discards the local changes through DiscardLocalChangesHelper, and reports the outcome
 * in a dialog. Three known service faults each get their own warning, and any other exception is
 * logged and shown as a generic error. Every failure returns false. On success the message gains
 * extra paragraphs based on the helper's flags, and the method returns true only when the user
 * picks OK. CheckUserCanUndoCheckout gates the flow on the caller having the admin role.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Application
{
	using System;
	using System.Diagnostics;
	using System.Text;

	using global::Huxley.Sync.Client;

	using VALNEVIK.Huxley.API.Services.Core;
	using VALNEVIK.Huxley.Collaboration.Interfaces;
	using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
	using VALNEVIK.Huxley.UI.API.Base;
	using VALNEVIK.Huxley.UI.Resources;
	using VALNEVIK.Huxley.UI.Utilities;
	using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

	public class UndoCheckoutCompanyFileCoordinator : IUndoCheckoutCompanyFileCoordinator
	{
		private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

		private readonly IMessageBoxAlert _messageBoxAlert;
		private readonly IUIApplication _uiApplication;
		private readonly ISyncFileOperations _syncFileOperations;
		private readonly ISyncLinkCreationService _syncLinkService;

		/// <summary>
		/// This overload uses a new MessageBoxAlert for all dialogs.
		/// </summary>
		public UndoCheckoutCompanyFileCoordinator(IUIApplication uiApplication, ISyncLinkCreationService syncLinkService, ISyncFileOperations syncFileOperations)
			: this(new MessageBoxAlert(), uiApplication, syncLinkService, syncFileOperations)
		{

		}

		public UndoCheckoutCompanyFileCoordinator(IMessageBoxAlert messageBoxAlert, IUIApplication uiApplication, ISyncLinkCreationService syncLinkService, ISyncFileOperations syncFileOperations)
		{
			_messageBoxAlert = messageBoxAlert;
			_uiApplication = uiApplication;
			_syncFileOperations = syncFileOperations;
			_syncLinkService = syncLinkService;
		}

		public bool UndoCheckout(Guid onlineCompanyFileId, bool undoOnlineFile = true)
		{
			// The helper is created outside the try so that its flags can be read after a
			// successful run.
			var discardLocalChangesHelper = new DiscardLocalChangesHelper(_syncFileOperations, _syncLinkService);
			try
			{
				// When undoOnlineFile is false the cloud call is skipped and only the local copy
				// is handled.
				if (undoOnlineFile)
				{
					var cloudFileClientService = _uiApplication.CreateCollabService<ICloudFileClientService>();
					// The cloud undo runs before the local discard. If it throws, the local sync
					// file is left as it was.
					cloudFileClientService.UndoCheckOutCompanyFile(onlineCompanyFileId);
				}

				// Do runs with its default, so the sync file is handed to DiscardSyncFile before
				// the snapshot restore.
				discardLocalChangesHelper.Do(onlineCompanyFileId);
			}
			catch (System.ServiceModel.FaultException<CheckinUnderwayFault>)
			{
				// Each fault below is reported with its own warning, and the method returns false
				// without the completion dialog.
				this._messageBoxAlert.Show(
					MessageBoxAlertType.Warning,
					Languages.CSMDIParent_UndoCheckoutFailedCheckInUnderway,
					Languages.CSMDIParent_UndoCheckoutFailedCheckInUnderwayTitle,
					MessageBoxAlertButtons.OK,
					cancelButtonText: Languages.MessageBoxAlert_Close);

				return false;
			}
			catch (System.ServiceModel.FaultException<MaintenanceInProgressFault>)
			{
				// The two button actions open support pages through Process.Start.
				this._messageBoxAlert.Show(
					MessageBoxAlertType.Warning,
					Languages.CSMDIParent_UndoCheckoutFailed_CompanyFileIsInMaintenance,
					Languages.CSMDIParent_UndoCheckoutFailed_CompanyFileIsInMaintenance_Title,
					MessageBoxAlertButtons.OK,
					cancelButtonText: Languages.MessageBoxAlert_Close,
					buttonActions: new Action[]
								   {
									   () => Process.Start(Languages.ValnevikSupportWebpageUrl_AU),
									   () => Process.Start(Languages.ValnevikSupportWebpageUrl_NZ)
								   });

				return false;
			}
			catch (System.ServiceModel.FaultException<DataCenterOfflineFault>)
			{
				this._messageBoxAlert.Show(
					MessageBoxAlertType.Warning,
					Languages.CSMDIParent_UndoCheckoutFailed_DataCenterOffline,
					Languages.CSMDIParent_UndoCheckoutFailed_DataCenterOffline_Title,
					MessageBoxAlertButtons.OK,
					cancelButtonText: Languages.MessageBoxAlert_Close,
					buttonActions: new Action[]
								   {
									   () => Process.Start(Languages.ValnevikSupportWebpageUrl_AU),
									   () => Process.Start(Languages.ValnevikSupportWebpageUrl_NZ)
								   });

				return false;
			}
			catch (Exception error)
			{
				// Any other exception is logged and shown as a general failure.
				_logger.ErrorException("Failed to Undo check out on the CompanyFile.", error);
				this._messageBoxAlert.ShowErrorMessage(Languages.CSMDIParent_UndoCheckoutFailed);
				return false;
			}

			// The completion text starts with the base message. Paragraphs for the recovered and
			// removed outcomes are appended below.
			var undoCheckoutResultMessage = new StringBuilder(Languages.CSMDIParent_UndoCheckoutCompleted);
			if (discardLocalChangesHelper.SyncFileMovedToRecovered)
			{
				undoCheckoutResultMessage.Append(Environment.NewLine)
										 .Append(Environment.NewLine)
										 .Append(Languages.CSMDIParent_UndoCheckoutSyncFileMovedToRecovered);
			}

			if (discardLocalChangesHelper.SyncFileRemoved)
			{
				undoCheckoutResultMessage.Append(Environment.NewLine)
										 .Append(Environment.NewLine)
										 .Append(Environment.NewLine)
										 .Append(Languages.CSMDIParent_UndoCheckoutSyncFileRemoved);
			}

			// When the file went to the recovered folder, the dialog also gets a more-information
			// link. Otherwise the same dialog is shown without it.
			var dialogResult = discardLocalChangesHelper.SyncFileMovedToRecovered
									   ? this._messageBoxAlert.Show(
										   MessageBoxAlertType.Information,
										   undoCheckoutResultMessage.ToString(),
										   Languages.CSMDIParent_UndoCheckoutCompletedTitle,
										   MessageBoxAlertButtons.OKCancel,
										   Languages.MessageBoxAlert_Workonline,
										   null,
										   Languages.MessageBoxAlert_Cancel,
										   Languages.CheckInCompanyFile_MoreInformation,
										   25,
										   54,
										   Languages.CheckInCompanyFile_MoreInformation_Link)
									   : this._messageBoxAlert.Show(
										   MessageBoxAlertType.Information,
										   undoCheckoutResultMessage.ToString(),
										   Languages.CSMDIParent_UndoCheckoutCompletedTitle,
										   MessageBoxAlertButtons.OKCancel,
										   Languages.MessageBoxAlert_Workonline,
										   null,
										   Languages.MessageBoxAlert_Cancel);
			// The OK button is labelled with the work-online text. Cancel or closing the dialog
			// returns false even though the undo succeeded.
			return dialogResult == System.Windows.Forms.DialogResult.OK;
		}

		/// <summary>
		/// The admin role is checked on the cloud service for this file. Without it an error dialog
		/// is shown and false is returned.
		/// </summary>
		public bool CheckUserCanUndoCheckout(Guid companyFileId)
		{
			var cloudFileClientService = this._uiApplication.CreateCollabService<ICloudFileClientService>();
			var hasAdminRole = cloudFileClientService.HasAdminRole(companyFileId);
			if (!hasAdminRole)
			{
				this._messageBoxAlert.Show(
					MessageBoxAlertType.Error,
					Languages.CSMDIParent_UndoCheckoutUserMustBeCloudAdmin,
					null,
					MessageBoxAlertButtons.OK,
					cancelButtonText: Languages.MessageBoxAlert_Close);
			}

			return hasAdminRole;
		}
	}
}
