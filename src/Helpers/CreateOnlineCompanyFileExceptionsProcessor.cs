/*
 * Turns a failure from creating or uploading an online company file into a warning dialog, and
 * reports whether the caller should let the user change the serial number. Process checks, in
 * order, for a typed create-company-file fault, then a data-centre-offline fault, then connection,
 * creation-timeout and general timeout cases. Most fault cases only choose text and fall through
 * to one shared OK dialog at the end. A non-null companyFile switches the serial-number and
 * entitlement cases to upload wording, and the entitlement case builds its subscribe link and
 * message from the file's product code and the compliance region. Dialogs that open a browser page
 * loop, showing the same dialog again after each launch until the user closes it.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.Win32;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public static class CreateOnlineCompanyFileExceptionsProcessor
    {
        private const string PricingUrl = "https://www.vendor.example/au/pricing";

        private const string SubscriptionHelpUrl =
            "https://help.vendor.example/ar2026/move-online-subscribe.htm";

        private const string SubscriptionHelpLinkText = "About moving company files online";

        private const string PlanNamePlus = "AccountRight Plus";
        private const string PlanNamePremier = "AccountRight Premier";

        private const string SubscriptionUrlAuPlus =
            "https://buy.vendor.example/au/subscribe?productId=3&pc=PERPETUAL-2026-50-1";

        private const string SubscriptionUrlAuPremier =
            "https://buy.vendor.example/au/subscribe?productId=9&pc=PERPETUAL-2026-50-1";

        private const string SubscriptionUrlNzPlus =
            "https://buy.vendor.example/nz/subscribe?productId=4&pc=PERPETUAL-2026-50-1";

        private const string SubscriptionUrlNzPremier =
            "https://buy.vendor.example/nz/subscribe?productId=10&pc=PERPETUAL-2026-50-1";

        public static bool Process(
            Exception exception,
            string defaultErrorMessage,
            ComplianceRegion complianceRegion,
            IMessageBoxAlert messageBox,
            bool local,
            IValnevikPortalSettingsHelper portalSettingsHelper,
            string serialNumber,
            IUICompanyFile companyFile = null,
            bool isOfflineCompanyFileUpload = false)
        {
            // title stays null unless a branch sets it, so the shared dialog at the end may show
            // with no title.
            string title = null;
            FaultException<CreateCompanyFileFault> fe = exception as FaultException<CreateCompanyFileFault>;
            // Upload context is inferred only from companyFile being supplied; it selects upload
            // wording and product-specific subscribe links below.
            bool isUploadSubscriptionContext = companyFile != null;
            
            if (fe != null)
            {
                CreateCompanyFileFault createCompanyFileFault = fe.Detail;
                switch (createCompanyFileFault)
                {
                    // Both serial-number faults return from inside the case, so neither reaches
                    // the shared dialog at the end.
                    case CreateCompanyFileFault.InvalidSerialNumber:
                    case CreateCompanyFileFault.InvalidSerialNumberNameMismatch:
                        if (isUploadSubscriptionContext)
                        {
                            // An offline upload can never change the serial number; otherwise the
                            // user must be an administrator with no bank feeds set up, which
                            // queries the bank-feed service on the file.
                            var canChangeSerialNumber = !isOfflineCompanyFileUpload 
                                                        && GetCanChangeSerialNumber(companyFile);
                            title = Languages.FileUpload_InvalidSerialNumber_SerialNumberNotAssociatedWithUser_Title;
                            defaultErrorMessage = string.Format(
                                Languages.FileUpload_InvalidSerialNumber_SerialNumberNotAssociatedWithUser_Offline,
                                serialNumber);

                            if (!canChangeSerialNumber)
                            {
                                // Appending null adds nothing, so the administrator and bank-feeds
                                // hint is added only for an online upload where the change is not
                                // allowed.
                                defaultErrorMessage += isOfflineCompanyFileUpload ? null : Languages.FileUpload_NotAdministratorOrHasBankFeeds;
                            }

                            // With the change allowed, the dialog offers OK (change serial number)
                            // and Cancel (close); otherwise it shows a single Close button, with
                            // the close label moved to the other text slot.
                            if (messageBox.Show(
                                MessageBoxAlertType.Warning,
                                defaultErrorMessage,
                                title,
                                canChangeSerialNumber ? MessageBoxAlertButtons.OKCancel : MessageBoxAlertButtons.OK,
                                canChangeSerialNumber ? Languages.FileUpload_ChangeSerialNumber : null, 
                                canChangeSerialNumber ? null : Languages.MessageBoxAlert_Close,
                                canChangeSerialNumber ? Languages.MessageBoxAlert_Close : null,
                                Languages.FileUpload_InvalidSerialNumber_SerialNumberNotAssociatedWithUser_TellMeMore_Offline,
                                25,
                                canChangeSerialNumber ? 118 : 152,
                                Languages.FileUpload_InvalidSerialNumber_SerialNumberNotAssociatedWithUser_TellMeMore_Link)
                                   == DialogResult.OK && canChangeSerialNumber && !isOfflineCompanyFileUpload)
                            {
                                // This is the only true result of Process: it needs the OK button,
                                // which exists only when the change is allowed, and an online
                                // upload.
                                return true;
                            }
                        }
                        else
                        {
                            title = Languages.NewCompanyFileWizard_InvalidSerialNumber_Title;
                            // The offline message is read by resource key through the resource
                            // manager for the current culture, not through a generated property.
                            defaultErrorMessage = Languages.ResourceManager.GetString("NewCompanyFileWizard_InvalidSerialNumber_Offline", Languages.Culture);

                            // Each Subscribe click opens the pricing page and shows the dialog
                            // again; Close or any other non-OK result ends the loop.
                            while (messageBox.Show(MessageBoxAlertType.Warning,
                                defaultErrorMessage,
                                title,
                                MessageBoxAlertButtons.OKCancel,
                                Languages.MessageBoxAlert_Subscribe,
                                null,
                                Languages.MessageBoxAlert_Close) == DialogResult.OK)
                            {
                                Win32Wrapper.LaunchWebBrowser(PricingUrl);
                            }
                        }
                        // Both the upload and non-upload branches end here, except the upload case
                        // that returned true above.
                        return false;
                    // This case and the next few only set text and break to the shared OK dialog
                    // at the end of Process.
                    case CreateCompanyFileFault.InvalidSerialNumberForComplianceRegion:
                        defaultErrorMessage = Languages.NewCompanyFileWizard_InvalidSerialNumberForComplianceRegion;
                        break;
                    case CreateCompanyFileFault.NonSubscriptionAdminSerialNumber:
                        // Only this case and the cloud-activity case set a title before breaking.
                        title = Languages.NewCompanyFileWizard_UserNotSubscriptionAdmin_Offline_Title;
                        defaultErrorMessage = Languages.NewCompanyFileWizard_UserNotSubscriptionAdmin_Offline;
                        break;
                    case CreateCompanyFileFault.SubscriptionNotActive:
                        defaultErrorMessage = Languages.NewCompanyFileWizard_SubscriptionSuspended;

                        // OK opens the region's suspended-subscription page with the serial number
                        // formatted into its URL; the helper throws InvalidDataException if the
                        // region has no portal entry in configuration.
                        if (messageBox.Show(
                            MessageBoxAlertType.Warning,
                            defaultErrorMessage,
                            Languages.NewCompanyFileWizard_SubscriptionSuspended_Title,
                            MessageBoxAlertButtons.OKCancel,
                            Languages.MessageBoxAlert_Update,
                            null,
                            Languages.MessageBoxAlert_Close)
                               == DialogResult.OK)
                        {
                            portalSettingsHelper.LaunchWebBrowser(complianceRegion, countryConfigObj => string.Format(countryConfigObj.SuspendedUrl, serialNumber));
                        }
                        return false;
                    case CreateCompanyFileFault.InsufficientEntitlements:
                    case CreateCompanyFileFault.NotSupportedProduct:
                        {
                            string dialogTitle;
                            if (isUploadSubscriptionContext)
                            {
                                // A file with no product profile or product code is treated as the
                                // Plus product for both the message and the subscribe link.
                                dialogTitle = Languages.ResourceManager.GetString(
                                    "FileUpload_InsufficientEntitlements_SubscriptionNotActive_Title_Offline",
                                    Languages.Culture);
                                defaultErrorMessage = BuildUploadSubscriptionMessage(
                                    companyFile?.ProductProfile?.ProductCode ?? ProductCode.AccountRightPlus);
                            }
                            else
                            {
                                dialogTitle = Languages.SubscriptionRequired_Title;
                                defaultErrorMessage = Languages.ResourceManager.GetString(
                                    "NewCompanyFileWizard_InsufficientEntitlements_Offline",
                                    Languages.Culture);
                            }

                            // Resolved once before the loop: upload context picks a link specific
                            // to the region and product, otherwise the general pricing page.
                            string subscribeUrl = isUploadSubscriptionContext
                                ? ResolveUploadSubscribeUrl(
                                    complianceRegion,
                                    companyFile?.ProductProfile?.ProductCode ?? ProductCode.AccountRightPlus)
                                : PricingUrl;

                            // Loops so the dialog reappears after every browser launch; only a
                            // non-OK result (Close, or dismissing the dialog) breaks out, and the
                            // case then returns false.
                            while (true)
                            {
                                DialogResult dialogResult = isUploadSubscriptionContext
                                    ? ShowUploadSubscriptionRequiredDialog(
                                        dialogTitle,
                                        defaultErrorMessage,
                                        SubscriptionHelpLinkText,
                                        SubscriptionHelpUrl)
                                    : messageBox.Show(
                                        MessageBoxAlertType.Warning,
                                        defaultErrorMessage,
                                        dialogTitle,
                                        MessageBoxAlertButtons.OKCancel,
                                        Languages.MessageBoxAlert_Subscribe,
                                        null,
                                        Languages.MessageBoxAlert_Close);
                                if (dialogResult != DialogResult.OK)
                                {
                                    break;
                                }

                                Win32Wrapper.LaunchWebBrowser(subscribeUrl);
                            }
                            return false;
                        }
                    case CreateCompanyFileFault.CompanyDisplayNameNotUnique:
                        defaultErrorMessage = Languages.NewCompanyFileWizard_DuplicateDisplayName;
                        break;
                    case CreateCompanyFileFault.ExistingCloudActivity:
                        title = Languages.UnableToUpload_Title;
                        defaultErrorMessage = Languages.NewCompanyFileWizard_CreateCurrentlyUnderway;
                        break;
                    case CreateCompanyFileFault.ActivationFailed:
                        defaultErrorMessage = Languages.NewCompanyFileWizard_ActivationFailedErrorMessage;
                        break;
                    default:
                        // An unrecognised fault value is not shown to the user; it escapes as an
                        // exception whose message carries the value.
                        throw new InvalidOperationException(string.Format("Invalid fault code: {0}", fe.Detail));
                }
            }
            else if (exception is FaultException<DataCenterOfflineFault>)
            {
                // This dialog carries two actions that start the process for the AU and NZ support
                // page addresses held in resources; Process then returns without the shared
                // dialog.
                messageBox.Show(
                    MessageBoxAlertType.Warning,
                    Languages.NewCompanyFileWizard_DataCenterOffline,
                    Languages.NewCompanyFileWizard_DataCenterOffline_Title,
                        MessageBoxAlertButtons.OK,
                    null,
                    Languages.MessageBoxAlert_Close,
                    null,
                    null,
                    new Action[2]
                    {
                        () => System.Diagnostics.Process.Start(Languages.ValnevikSupportWebpageUrl_AU),
                        () => System.Diagnostics.Process.Start(Languages.ValnevikSupportWebpageUrl_NZ)
                    });
                return false;
            }
            else if (NoInternetConnection(exception))
            {
                // local chooses network-mode wording over the cloud wording for the same failure.
                title = Languages.UnableToConnect;
                defaultErrorMessage = local ? Languages.NetworkMode_ConnectionLost : Languages.Cloud_InternetError_CreateFile;
            }
            else if (IsCreateCompanyFileTimeout(exception))
            {
                // A creation timeout wrapped in a FaultException<ExceptionDetail> is also a
                // communication exception, but NoInternetConnection excludes it, so it lands here
                // and not in the connection branch.
                title = Languages.Cloud_TimeoutError_Title;
                defaultErrorMessage = Languages.NewCompanyFileWizard_CloudFile_TimeoutError;
            }
            else if (exception is System.TimeoutException)
            {
                // Only a plain TimeoutException reaches here; an exception that matches none of
                // the branches keeps the caller's default message and a null title.
                title = Languages.Cloud_TimeoutError_Title;
                defaultErrorMessage = local ? Languages.NetworkMode_TimeoutError : Languages.Cloud_TimeoutError;
            }

            // Shared dialog for every case that broke out of the switch, for the connection and
            // timeout branches, and for unmatched exceptions.
            messageBox.Show(MessageBoxAlertType.Warning, defaultErrorMessage, title, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close);
            return false;
        }
        
        /// <summary>
        /// True only for an administrator whose file has no bank feeds set up; a null file gives
        /// false. The bank-feed service is created and queried even when the user is not an
        /// administrator.
        /// </summary>
        private static bool GetCanChangeSerialNumber(IUICompanyFile companyFile)
        {
            if (companyFile != null)
            {
                var isAdmin = companyFile.IsUserInRole(SystemRoleId.Administrator);
                var hasBankFeedsSetup = companyFile.CreateService<VALNEVIK.Huxley.API.Services.BankFeeds.IBankFeedAccountService>()
                    .IsBankFeedsSetup();
                if (isAdmin && !hasBankFeedsSetup) return true;
            }

            return false;
        }

        private static bool NoInternetConnection(Exception error)
        {
            // Matches EndpointNotFoundException and any CommunicationException, including a
            // FaultException, except a company file creation timeout.
            return (error is EndpointNotFoundException || error is CommunicationException) && !IsCreateCompanyFileTimeout(error);
        }

        /// <summary>
        /// Recognises a creation timeout either by its own exception type or by a
        /// FaultException&lt;ExceptionDetail&gt; whose message begins with the creation-failure
        /// text, compared case-insensitively with the invariant culture; null and every other
        /// exception give false.
        /// </summary>
        private static bool IsCreateCompanyFileTimeout(Exception error)
        {
            if (error == null) return false;

            if (error is CreateCloudFileTimeoutException) return true;

            FaultException<ExceptionDetail> fe = error as FaultException<ExceptionDetail>;
            
            if (fe == null) return false;

            return fe.Message.StartsWith("The asynchronous part of new Company File creation process failed for Company File ID", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Example: Nz with the Premier code gives the NZ Premier link, and Au with any other code
        /// gives the AU Plus link; any other region falls back to the pricing page. Every product
        /// code other than Premier counts as Plus.
        /// </summary>
        private static string ResolveUploadSubscribeUrl(ComplianceRegion complianceRegion, ProductCode productCode)
        {
            switch (complianceRegion)
            {
                case ComplianceRegion.Au:
                    return productCode == ProductCode.AccountRightPremier
                        ? SubscriptionUrlAuPremier
                        : SubscriptionUrlAuPlus;
                case ComplianceRegion.Nz:
                    return productCode == ProductCode.AccountRightPremier
                        ? SubscriptionUrlNzPremier
                        : SubscriptionUrlNzPlus;
                default:
                    return PricingUrl;
            }
        }

        /// <summary>
        /// Builds fixed English text, not a resource string: a blank line separates the two
        /// sentences, and the plan name (Premier for the Premier code, Plus otherwise) and the
        /// Subscribe Now button label are wrapped in bold tags for the rich dialog.
        /// </summary>
        private static string BuildUploadSubscriptionMessage(ProductCode productCode)
        {
            var planName = productCode == ProductCode.AccountRightPremier ? PlanNamePremier : PlanNamePlus;
            return string.Format(
                "You need an AccountRight subscription for each file you want to upload.{0}{0}" +
                "To purchase an <b>{1}</b> subscription with <b>50% off for the first 12 months</b>, click <b>{2}</b>. Once subscribed, restart the file upload.",
                Environment.NewLine,
                planName,
                Languages.MessageBoxAlert_SubscribeNow);
        }

        /// <summary>
        /// Shows a one-paragraph rich dialog: the body, a blank line, then the help link text,
        /// which the link item turns into a link to helpLinkUrl. Subscribe Now is the default
        /// button and returns OK; Close is the cancel button and returns Cancel, matching the OK
        /// test in the caller's loop.
        /// </summary>
        private static DialogResult ShowUploadSubscriptionRequiredDialog(
            string title,
            string body,
            string helpLinkText,
            string helpLinkUrl)
        {
            var bodyItems = new List<BodyItem>
            {
                new BodyItem
                {
                    Paragraph = string.Format("{0}{1}{1}{2}", body, Environment.NewLine, helpLinkText),
                    Links = new List<LinkItem>
                    {
                        new LinkItem
                        {
                            LinkText = helpLinkText,
                            LinkUrl = helpLinkUrl
                        }
                    }
                }
            };

            var buttons = new List<ModalDialogButton>
            {
                new ModalDialogButton
                {
                    Text = Languages.MessageBoxAlert_SubscribeNow,
                    DialogResult = DialogResult.OK,
                    IsDefaultButton = true
                },
                new ModalDialogButton
                {
                    Text = Languages.MessageBoxAlert_Close,
                    DialogResult = DialogResult.Cancel,
                    IsCancelButton = true
                }
            };

            return XMessageBox.ShowDialog(
                title,
                bodyItems,
                buttons,
                MessageBoxImage.Warning);
        }
    }
}
