/*
 * Turns an exception raised while migrating a company file into user feedback, plus a result
 * telling the caller whether to keep validating and with which serial number. Process tests the
 * exception in a fixed order: typed create-company-file faults, then the data-centre-offline
 * fault, then communication failures, then timeouts, then anything else. Most branches end in a
 * message box, and some also open a browser or help page. Where the user may fix the serial
 * number, ShowChangeSerialNumberDialog opens the activation view through the context's presenter
 * and writes the choice into the same result object Process returns. Any path that returns without
 * that dialog tells the caller to stop.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Windows.Forms;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.Configuration;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using Constants = VALNEVIK.Huxley.UI.Resources.Constants;

namespace VALNEVIK.Huxley.UI.Controllers.Migrator
{
    /// <summary>
    /// Handles exceptions raised while migrating a company file
    /// </summary>
    public interface IMigrateMyoFileExceptionsProcessor
    {
        /// <summary>
        /// Shows the message matching the exception and lets the user change the serial number where needed
        /// </summary>
        /// <param name="exception">The execption thrown</param>
        /// <param name="defaultErrorMessage">The default message</param>
        /// <param name="messageBox">The UI messagebox.</param>
        /// <param name="context">The context</param>
        /// <param name="portalSettingsHelper">The settings helper</param>
        /// <param name="serialNumber">The serial number</param>
        /// <param name="noOfTries">The number of tries before we bomb out</param>
        /// <returns>The result</returns>
        MigrateMyoFileExceptionProcessorResult Process(
          Exception exception,
          string defaultErrorMessage,
          IMessageBoxAlert messageBox,
          IMigrateMyoFileContext context,
          IValnevikPortalSettingsHelper portalSettingsHelper,
          string serialNumber,
          int noOfTries);
    }

    /// <summary>
    /// Holds no state apart from the shared logger, so one instance can serve repeated calls, and
    /// each call builds its own result.
    /// </summary>
    public class MigrateMyoFileExceptionsProcessor : IMigrateMyoFileExceptionsProcessor
    {
        /// <summary>
        /// Used only when the exception is treated as a lost connection; other branches log
        /// nothing.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shows the message matching the exception and lets the user change the serial number where needed
        /// </summary>
        /// <param name="exception">The execption thrown</param>
        /// <param name="defaultErrorMessage">The default message</param>
        /// <param name="messageBox">The UI messagebox.</param>
        /// <param name="context">The context</param>
        /// <param name="portalSettingsHelper">The settings helper</param>
        /// <param name="serialNumber">The serial number</param>
        /// <param name="noOfTries">The number of tries before we bomb out</param>
        /// <returns>The result</returns>
        public MigrateMyoFileExceptionProcessorResult Process(
          Exception exception,
          string defaultErrorMessage,
          IMessageBoxAlert messageBox,
          IMigrateMyoFileContext context,
          IValnevikPortalSettingsHelper portalSettingsHelper,
          string serialNumber,
          int noOfTries)
        {
            // These defaults mean the caller stops and has no replacement serial number; only
            // ShowChangeSerialNumberDialog changes them.
            var result = new MigrateMyoFileExceptionProcessorResult { UserProvidedSerialNumber = string.Empty, ContinueValidating =  false };
            // Stays null unless a branch sets it, so the final generic message box may have no
            // title, for example with NotSupportedInCountry or an unrecognised exception.
            string title = null;
            
            // The as cast yields null for any other exception type and also when exception is
            // null. A null exception passes every later test and ends in the generic message with
            // the caller's default text.
            var fault = exception as FaultException<CreateCompanyFileFault>;
            if (fault != null)
            {
                switch (fault.Detail)
                {
                    case CreateCompanyFileFault.ConversionFileNotFound:
                    case CreateCompanyFileFault.AttachmentFileNotFound:

                        // The explanation is skipped on the first attempt. With noOfTries 1 the
                        // user goes straight to the serial number dialog; with 2 or more, the
                        // unknown-serial message comes first.
                        if (noOfTries > 1)
                        {
                            var dialogResult = messageBox.Show(
                                                               MessageBoxAlertType.Information,
                                                               string.Format(Languages.ActivationWizard_UnknownSerialNumber, Environment.NewLine),
                                                               Languages.ActivationWizard_UnknownSerialNumber_Title,
                                                               MessageBoxAlertButtons.YesNo,
                                                               "OK",
                                                               Languages.ActivationWizard_Button_TellMeMore
                                                               );

                            // Help opens on either Yes or OK. The serial number dialog below
                            // follows whatever the answer is.
                            if (dialogResult == DialogResult.Yes || dialogResult == DialogResult.OK)
                            {
                                VALNEVIK.Huxley.UI.Utilities.HelpUtility.LaunchHelp(Constants.HelpFile_SerialNumber);
                            }
                        }

                        // Updates result in place, and returning here skips the generic message at
                        // the end.
                        ShowChangeSerialNumberDialog(context, serialNumber, result);

                        return result;

                    case CreateCompanyFileFault.NotSupportedInCountry:
                        // Only the text changes; break leads to the shared message box at the end,
                        // which has no title here.
                        defaultErrorMessage = Languages.MigrateMyoFileWizard_InvalidSerialNumberForComplianceRegion;
                        break;

                    case CreateCompanyFileFault.CloudAccessDeniedForIndividual:
                        // Sets both title and text, then leaves the switch for the generic OK
                        // message.
                        title = Languages.MigrateMyoFileWizard_UserNotSubscriptionAdmin_Title;
                        defaultErrorMessage = Languages.MigrateMyoFileWizard_UserNotSubscriptionAdmin;
                        break;

                    case CreateCompanyFileFault.SubscriptionSuspended:

                        defaultErrorMessage = Languages.MigrateMyoFileWizard_SubscriptionSuspended;

                        var dr = messageBox.Show(
                                                 MessageBoxAlertType.Information,
                                                 defaultErrorMessage,
                                                 Languages.MigrateMyoFileWizard_SubscriptionSuspended_Title,
                                                 MessageBoxAlertButtons.OKCancel,
                                                 Languages.MessageBoxAlert_Update,
                                                 null,
                                                 Languages.MessageBoxAlert_Close);
                        // Only OK opens the renewal page. Any other answer just returns, and with
                        // ContinueValidating still false the caller stops.
                        if (dr == DialogResult.OK)
                        {
                            // The lambda picks the suspended-subscription URL from the region's
                            // settings and formats the serial number into it.
                            portalSettingsHelper.LaunchWebBrowser(
                                                                  context.ComplianceRegion,
                                                                  c => string.Format(c.SuspendedUrl, serialNumber));
                        }

                        return result;

                    case CreateCompanyFileFault.SubscriptionExpired:
                    case CreateCompanyFileFault.NoCloudAccessEntitlement:
                        title = Languages.FileUpload_InsufficientEntitlements_SubscriptionNotActive_Title;
                        defaultErrorMessage = Languages.FileUpload_InsufficientEntitlements_SubscriptionNotActive;
                        var dialogResult2 = messageBox.Show(
                                                           MessageBoxAlertType.Information,
                                                           defaultErrorMessage,
                                                           title,
                                                           MessageBoxAlertButtons.YesNoCancel,
                                                           Languages.MessageBoxAlert_Subscribe,
                                                           Languages.FileUpload_ChangeSerialNumber,
                                                           Languages.MessageBoxAlert_Close);
                        // Yes opens the entitlement page and stops. No lets the user enter another
                        // serial number and may set ContinueValidating. Any other answer only
                        // returns.
                        if (dialogResult2 == DialogResult.Yes)
                        {
                            portalSettingsHelper.LaunchWebBrowser(
                                                                  context.ComplianceRegion,
                                                                  c => string.Format(c.NewEntitlementUrl, serialNumber));
                        }
                        else if (dialogResult2 == DialogResult.No)
                        {
                            ShowChangeSerialNumberDialog(context, serialNumber, result);
                        }
                        return result;

                    default:
                        // A fault code without its own case leaves Process as an
                        // InvalidOperationException instead of a message, so a new code needs its
                        // own case.
                        throw new InvalidOperationException($"Unexpected fault code: {fault.Detail}");
                }
            }
            else if (exception is FaultException<DataCenterOfflineFault>)
            {
                // Hands the message box two actions, each opening a support web page with
                // Process.Start; afterwards the caller is told to stop.
                messageBox.Show(
                                MessageBoxAlertType.Information,
                                Languages.MigrateMyoFileWizard_DataCenterOffline,
                                Languages.MigrateMyoFileWizard_DataCenterOffline_Title,
                                MessageBoxAlertButtons.OK,
                                null,
                                Languages.MessageBoxAlert_Close,
                                null,
                                null,
                                new Action[]
                                {
                                    () => System.Diagnostics.Process.Start(Languages.ValnevikSupportWebpageUrl_AU),
                                    () => System.Diagnostics.Process.Start(Languages.ValnevikSupportWebpageUrl_NZ)
                                });

                return result;
            }
            else if (NoInternetConnection(exception))
            {
                // This branch must stay after the typed fault tests. FaultException derives from
                // CommunicationException, so the create-company-file and data-centre faults would
                // otherwise be reported as a lost connection. Any other FaultException still ends
                // up here.
                messageBox.Show(
                                MessageBoxAlertType.Information,
                                Languages.Cloud_InternetError_UnableToConnect_NoLocalFile,
                                Languages.UnableToConnect,
                                MessageBoxAlertButtons.OK,
                                null,
                                Languages.MessageBoxAlert_Close,
                                null,
                                Languages.Cloud_InternetError_UnableToConnect_MoreInformationLink,
                                25,
                                104,
                                Constants.Cloud_InternetError_NoInternetLink);

                // Logs the same text the user saw, together with the exception, so its detail is
                // kept in the log.
                Logger.ErrorException(Languages.Cloud_InternetError_UnableToConnect_NoLocalFile, exception);

                return result;
            }
            else if (exception is TimeoutException)
            {
                // TimeoutException is not a CommunicationException, so it reaches this test. It
                // only swaps in the timeout title and text and still uses the shared message
                // below.
                title = Languages.Cloud_TimeoutError_Title;
                defaultErrorMessage = Languages.Cloud_TimeoutError;
            }

            // Shared ending for cases that break out of the switch, for timeouts and for
            // unrecognised exceptions. It shows an OK-only box with the possibly replaced text,
            // then tells the caller to stop.
            messageBox.Show(
                            MessageBoxAlertType.Information,
                            defaultErrorMessage,
                            title,
                            MessageBoxAlertButtons.OK,
                            null,
                            Languages.MessageBoxAlert_Close);

            return result;
        }
        
        /// <summary>
        /// EndpointNotFoundException derives from CommunicationException, so the second test alone
        /// decides the result. Every CommunicationException subtype, FaultException included,
        /// counts as no connection.
        /// </summary>
        private static bool NoInternetConnection(Exception error)
        {
            // EndPoint error is when the dns cant be resolved or the connection is rejected
            // CommunicationException is when there is a connection error, timed out and not so common error is connection error because of outdated certificate
            return (error is EndpointNotFoundException || error is CommunicationException);
        }
        
        private static void ShowChangeSerialNumberDialog(IMigrateMyoFileContext context, string serialNumber, MigrateMyoFileExceptionProcessorResult result)
        {
            // Opens the activation view in edit mode with the current serial number as its single
            // argument, so the user can correct it.
            var entityInfo = new EntityInfo(null, null, EditMode.EditEntity, new object[]
            {
                serialNumber
            });

            var dialogResult = context.Presenter.ShowUIViewDialog(UIViewType.SerialNumberActivation, entityInfo);
            // The dialog returns either a ConfirmationOptions value or a new serial number.
            // ContinueValidating is true for any option except Cancelled, and the serial number
            // then stays empty.
            if (dialogResult is ConfirmationOptions)
            {
                result.ContinueValidating = (ConfirmationOptions)dialogResult != ConfirmationOptions.Cancelled;
            }
            else
            {
                result.ContinueValidating = true;
                // A string answer is taken as the replacement serial number. A null answer gives a
                // null serial number with ContinueValidating true, and any other type makes the
                // cast throw InvalidCastException.
                result.UserProvidedSerialNumber = (string)dialogResult;
            }
        }

    }

    /// <summary>
    /// Carries the outcome back to the caller: Process creates it, and ShowChangeSerialNumberDialog
    /// updates it.
    /// </summary>
    public class MigrateMyoFileExceptionProcessorResult
    {
        /// <summary>
        /// Empty unless the dialog returned a string, and null if the dialog returned null.
        /// </summary>
        public string UserProvidedSerialNumber { get; set; }
        /// <summary>
        /// True only after the serial number dialog returned a string or an option other than
        /// Cancelled.
        /// </summary>
        public bool ContinueValidating { get; set; }
    }
}
