/*
 * Provides the secure-invoicing rules and dialogs for an invoicing UI, all worked out from the
 * shared IUIContext given to the constructor. Registration status, compliance region, licence data
 * and the invoice controls' grace-period end date decide which message box a caller should show.
 * The Show methods build title, body paragraphs, links and buttons, then open them through
 * XMessageBox. When the user picks the OK button, some of them send the user to an upgrade or
 * sign-up flow through the online-payments redirector. The tracking methods pack their arguments
 * into a trackable model and hand it to the telemetry tracker.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;
using System.Windows.Forms;
using XMessageBox = VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities.MerchantConfig;
using VALNEVIK.Huxley.Utilities.ConfigManager;
using DialogResult = System.Windows.Forms.DialogResult;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    /// <summary>
    /// Holds no state of its own apart from the context and two optional injected collaborators, so
    /// every rule reads the context's current values each time it is called.
    /// </summary>
    public class SecureInvoicingHelper : ISecureInvoicingHelper
    {
        /// <summary>
        /// Set once in the constructor and read by every rule, link builder and redirect; nothing
        /// here checks it for null before use, except the telemetry fallback.
        /// </summary>
        private readonly IUIContext _context;
        
        /// <summary>
        /// Both fields stay null unless the matching Set method is called, and the fallback
        /// properties below are used in that case.
        /// </summary>
        private ITelemetryTracker _telemetryTracker;
        private IOnlinePaymentsRedirector _onlinePaymentsRedirector;

        /// <summary>
        /// Every grace-period check reads this live value, so a change in InvoiceControls shows up
        /// on the next call.
        /// </summary>
        private DateTime? GracePeriodEndDate => _context.InvoiceControls.GracePeriodEndDate;

        public SecureInvoicingHelper(IUIContext context)
        {
            _context = context;
        }

        public IInvoiceControls InvoiceControls => _context.InvoiceControls;

        /// <summary>
        /// With no injected redirector, each access builds a new OnlinePaymentsRedirector from the
        /// context's compliance region text; that instance is not stored in the field, so the next
        /// access builds another.
        /// </summary>
        private IOnlinePaymentsRedirector OnlinePaymentsRedirector
            => _onlinePaymentsRedirector ?? new OnlinePaymentsRedirector(new BrowserUtility(),
                _context.ComplianceRegion.ToString());

        /// <summary>
        /// The fallback tracker gets the version from the cloud context and turns telemetry on only
        /// when Config exists and IsTelemetryEnabled is true; a missing context or config gives a
        /// disabled tracker rather than an exception.
        /// </summary>
        private ITelemetryTracker TelemetryTracker => _telemetryTracker ?? new TelemetryTracker(
            _context?.CloudContext?.HuxleyVersion, _context?.Config != null && _context.Config.IsTelemetryEnabled);

        /// <summary>
        /// Overrides the default redirector for all later redirect calls; passing null brings back
        /// the built-on-demand default.
        /// </summary>
        public void SetOnlinePaymentRedirector(IOnlinePaymentsRedirector onlinePaymentsRedirector)
        {
            _onlinePaymentsRedirector = onlinePaymentsRedirector;
        }

        /// <summary>
        /// Overrides the default tracker for all later tracking calls; passing null brings back the
        /// built-on-demand default.
        /// </summary>
        public void SetTelemetryTracker(ITelemetryTracker telemetryTracker)
        {
            _telemetryTracker = telemetryTracker;
        }

        /// <summary>
        ///    GracePeriodEndDate = X, current date > X => true, current date <= X => false
        ///    GracePeriodEndDate = null => null
        /// </summary>
        public bool? IsAfterGracePeriodEndDate()
        {
            // Null here means the grace period is unknown, and callers such as
            // ShouldShowSubmissionExpiredMessageBox treat that as "not after".
            if (GracePeriodEndDate == null)
            {
                return null;
            }
            
            // The stored end date is compared as-is against the current UTC time, so it is taken
            // to be in UTC.
            return DateTime.UtcNow > GracePeriodEndDate;
        }
        
        /// <summary>
        ///    GracePeriodEndDate = X, current date <= X => true, current date > X => false
        ///    GracePeriodEndDate = null => null
        /// </summary>
        public bool? IsBeforeGracePeriodEndDate()
        {
            if (GracePeriodEndDate == null)
            {
                return null;
            }
            
            // Being exactly on the end date still counts as before it, so this and
            // IsAfterGracePeriodEndDate never both return true.
            return DateTime.UtcNow <= GracePeriodEndDate;
        }
        
        /// <summary>
        ///    Calculate remaining day to grace period end date.
        /// </summary>
        public int? RemainDaysToGracePeriodEndDate()
        {
            // No end date gives null, and GetRemainDaysText then prints an empty number.
            if (GracePeriodEndDate == null)
            {
                return null;
            }

            var gracePeriodEndDate = GracePeriodEndDate.Value.Date;
            // Counting runs from the day before today on the DateUtility service clock, so the
            // current day is included in the count. Example: end date the 10th, today the 8th, so
            // the base is the 7th and the result is 3.
            var dateLocal = DateUtility.NowForServices().AddDays(-1).Date;

            // Both sides are whole dates, so TotalDays is a whole number; once the end date is two
            // or more days behind the base, the difference goes negative and is clamped to 0.
            return Math.Max((int)(gracePeriodEndDate - dateLocal).TotalDays, 0);
        }

        public string GetSecureInvoicingHelpLink()
        {
            // Fixed help page address, used both as a shown link URL and by the redirect action
            // below.
            return "https://www.vendor.example/au/support/security/secure-invoicing-upgrade";
        }

        public string GetPaymentSchedulesHelpLink()
        {
            return "https://www.vendor.example/au/support/business/sales/receiving-payments/online-invoice-payments/payment-schedules?productview=Desktop";
        }

        public Action RedirectToSecureInvoicingHelpPage()
        {
            // Returned as an action rather than run now, so a link can keep it and open the help
            // page only when clicked, using the system's default handler for the address.
            return () =>
            {
                System.Diagnostics.Process.Start(GetSecureInvoicingHelpLink());
            };
        }

        public Action RedirectToIdVerificationPage(string trackingSource)
        {
            // The licence and grace date are read when the action runs, not when it is made, so a
            // link built early still sends up-to-date values.
            return () =>
            {
                var companySerialNumber = _context.CompanyLicence.SerialNumber;
                var dataFileGuid = _context.CompanyLicence.DataFileGuid;
                var isActivated = _context.CompanyLicence.IsActivated;
                var gracePeriodEndDate = _context.InvoiceControls.GracePeriodEndDate;

                // The tracking source is set on the redirector first because it is used for the
                // verification redirect chained after it.
                OnlinePaymentsRedirector.SetTrackingSource(trackingSource)
                    .RedirectToIdVerification(companySerialNumber, dataFileGuid, isActivated, gracePeriodEndDate);
            };
        }

        public Action RedirectToMyAccountPage(string trackingSource)
        {
            return () =>
            {
                System.Diagnostics.Process.Start(GetMyAccountUrl(trackingSource));
            };
        }

        /// <summary>
        /// Unlike the Redirect*Page methods, this redirects right away; the Show methods call it
        /// after an OK result.
        /// </summary>
        public void RedirectToUpgradeToSecureInvoicing(string trackingSource)
        {
            var companySerialNumber = _context.CompanyLicence.SerialNumber;
            var dataFileGuid = _context.CompanyLicence.DataFileGuid;
            var abn = _context.Company.ABN;
            var isActivated = _context.CompanyLicence.IsActivated;
            var registrationStatus = _context.OnlineRegistration.OnlinePaymentsRegistrationStatus;
            // Subscriber and PendingAfterGrace are folded into one flag for the redirector; any
            // other status, including Registered, gives false.
            var isSubscriberOrPendingAfterGrace = registrationStatus == OnlinePaymentsRegistrationStatus.Subscriber ||
                                                  registrationStatus ==
                                                  OnlinePaymentsRegistrationStatus.PendingAfterGrace;
            var gracePeriodEndDate = _context.InvoiceControls.GracePeriodEndDate;

            OnlinePaymentsRedirector.SetTrackingSource(trackingSource)
                .RedirectOnly(companySerialNumber, dataFileGuid, abn, isActivated, isSubscriberOrPendingAfterGrace,
                    gracePeriodEndDate);
        }

        /// <summary>
        /// Every argument is optional and is copied straight into the model, so callers fill in
        /// only the fields their event has.
        /// </summary>
        public void TrackingSecureInvoicing(
            EmailMethods? emailMethod = null,
            ActionStatus? actionStatus = null,
            DateTime? gracePeriodEndDate = null,
            string featureReference = null,
            Guid? invoiceId = null,
            string featureId = null)
        {
            TelemetryTracker.TrackSecureInvoicing(new SecureInvoicingTrackableModel
            {
                FeatureReference = featureReference,
                EmailMethod = emailMethod, 
                InvoiceId = invoiceId,
                ActionStatus = actionStatus,
                GracePeriodEndDate = gracePeriodEndDate,
                FeatureId = featureId
            });
        }

        /// <summary>
        /// Same model as TrackingSecureInvoicing, but EmailMethod is always the value matching this
        /// method's name, so callers cannot pass it.
        /// </summary>
        public void TrackingSecuringInvoiceViaOutlook(ActionStatus? actionStatus,
            DateTime? gracePeriodEndDate, 
            string featureReference, 
            Guid? invoiceId,
            string featureId)
        {
            TelemetryTracker.TrackSecureInvoicing(new SecureInvoicingTrackableModel
            {
                FeatureReference = featureReference,
                EmailMethod = EmailMethods.Outlook, 
                InvoiceId = invoiceId,
                ActionStatus = actionStatus,
                GracePeriodEndDate = gracePeriodEndDate,
                FeatureId = featureId
            });
        }
        
        /// <summary>
        /// Same as the method above, with EmailMethod always set to EmailMethods.Popeye.
        /// </summary>
        public void TrackingSecuringInvoiceViaPopeye(ActionStatus? actionStatus,
            DateTime? gracePeriodEndDate, 
            string featureReference, 
            Guid? invoiceId,
            string featureId)
        {
            TelemetryTracker.TrackSecureInvoicing(new SecureInvoicingTrackableModel
            {
                FeatureReference = featureReference,
                EmailMethod = EmailMethods.Popeye, 
                InvoiceId = invoiceId,
                ActionStatus = actionStatus,
                GracePeriodEndDate = gracePeriodEndDate,
                FeatureId = featureId
            });
        }
        
        /// <summary>
        /// Sends the context's current grace-period end date, not a caller value, together with the
        /// window name the user dismissed.
        /// </summary>
        public void TrackingSecureInvoicingDoNotAskAgain(string window)
        {
            TelemetryTracker.TrackSecureInvoicingDoNotAskAgain(GracePeriodEndDate, window);
        }
        
        /// <summary>
        /// True for Registered and PendingAfterGrace; dates play no part, so this holds even while
        /// the grace period is still running.
        /// </summary>
        public bool ShouldShowNoNeedToUpgradeMessageBox()
        {
            return _context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.Registered
                || _context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.PendingAfterGrace;
        }
        
        /// <summary>
        /// Needs both PendingAfterGrace and a known end date that has passed; an unknown end date
        /// gives null, which fails the == true test.
        /// </summary>
        public bool ShouldShowSubmissionExpiredMessageBox()
        {
            return _context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.PendingAfterGrace
                   && IsAfterGracePeriodEndDate() == true;
        }
        
        /// <summary>
        /// Only front-book files (see IsFrontBook) with email sharing switched off get the
        /// bulk-email restriction.
        /// </summary>
        public bool ShouldShowRestrictEmailBulkInvoicesMessageBoxForFrontBook()
        {
            return IsFrontBook() && InvoiceControls.ShareEmail == false;
        }

        /// <summary>
        /// Returns the result to the caller instead of redirecting, so the caller decides what "Get
        /// started" leads to.
        /// </summary>
        public DialogResult ShowSecureInvoicingRestrictEmailBulkInvoicesMessageBoxForFrontBook()
        {
            var messageBoxTitle = Languages.SecureInvoicingMessageBox_FrontBook_BulkEmail_Title;
            // The help link carries both a URL to show and an action that opens the same page when
            // clicked.
            var messageBoxBodyItems = new List<BodyItem>()
            {
                new BodyItem()
                {
                    Paragraph = Languages.SecureInvoicingMessageBox_FrontBook_BulkEmail_Content,
                    Links = new List<LinkItem>()
                    {
                        new LinkItem
                        {
                            LinkText = Languages.SecureInvoicingMessageBox_HelpLinkText,
                            LinkUrl = GetSecureInvoicingHelpLink(),
                            LinkAction = RedirectToSecureInvoicingHelpPage()
                        }
                    }
                },
            };

            var buttons = new List<ModalDialogButton>
            {
                new()
                {
                    Text = Languages.SecureInvoicingMessageBox_GetStartedButtonText,
                    IsDefaultButton = true,
                    DialogResult = DialogResult.OK
                },
                new()
                {
                    Text = Languages.SecureInvoicingMessageBox_CancelButtonText,
                    DialogResult = DialogResult.Cancel,
                    IsCancelButton = true
                }
            };

            const MessageBoxImage messageBoxImage = MessageBoxImage.Information;

            // Blocks until the user closes the dialog; OK comes from the Get started button,
            // Cancel from the cancel button.
            var result = XMessageBox.XMessageBox.ShowDialog(
                title: messageBoxTitle,
                body: messageBoxBodyItems,
                buttons: buttons,
                icon: messageBoxImage);

            return result;
        }

        /// <summary>
        /// The medium argument is passed on as the tracking source of the My Account link.
        /// </summary>
        public DialogResult ShowSecureInvoicingSubmissionExpiredMessageBox(string messageBoxTitle, string medium)
        {
            var title = messageBoxTitle;
            var bodyItems = new List<BodyItem>
            {
                new()
                {
                    Paragraph = Languages.SecureInvoicingMessageBox_Submission_Expired_Content_Paragraph_1
                },
                new()
                {
                    Paragraph = Languages.SecureInvoicingMessageBox_Submission_Expired_Content_Paragraph_2,
                    Links = new List<LinkItem>
                    {
                        new LinkItem
                        {
                            LinkText = Languages.SecureInvoicingMessageBox_MyAccountLinkText,
                            LinkUrl = GetMyAccountUrl(medium)
                        }
                    }
                }
            };
            
            const MessageBoxImage messageBoxImage = MessageBoxImage.Information;
            
            // The dialog has a single button, so whatever result ShowDialog reports is handed back
            // as-is to the caller.
            var buttons = new List<ModalDialogButton>
            {
                new()
                {
                    Text = Languages.OKButtonText,
                    IsDefaultButton = true,
                    DialogResult = DialogResult.Cancel
                }
            };

            var result = XMessageBox.XMessageBox.ShowDialog(
                title: title,
                body: bodyItems,
                buttons: buttons,
                icon: messageBoxImage);
            return result;
        }

        /// <summary>
        /// Builds the support link from the data file GUID and campaign parameters; the values are
        /// joined into the query string without encoding.
        /// </summary>
        public string GetMyAccountUrl(string trackingSource)
        {
            string id = _context.CompanyLicence.DataFileGuid.ToString();
            // Example: tracking source "InvoiceList" with status Registered gives the medium
            // "InvoiceList-OP-Registered".
            string medium = $"{trackingSource}-OP-{_context.OnlineRegistration.OnlinePaymentsRegistrationStatus}";

            return "https://myaccount.vendor.example/account/support/contact-support?businessId=" + id +
                   "&utm_source=arl&utm_medium=" + medium + "&utm_campaign=secure-invoice";
        }
        
        /// <summary>
        /// Picks the singular word only for exactly one day. Example: 1 gives "1 day", 0 gives "0
        /// days" and 3 gives "3 days".
        /// </summary>
        public string GetRemainDaysText()
        {
            var remainDays = RemainDaysToGracePeriodEndDate();
            
            return remainDays == 1 ? $"{remainDays} day" : $"{remainDays} days";
        }

        /// <summary>
        /// The localized template gets the remaining-days text as its only format argument.
        /// </summary>
        private string GetSecureInvoicingMessageBoxBodyForOipSubmitted()
        {
            return string.Format(Languages.SecureInvoicingMessageBox_NoExpired_Content_For_OIP_Submitted, GetRemainDaysText());
        }

        /// <summary>
        /// Returns only the body; the caller supplies title and buttons and shows the dialog. The
        /// link has an action and no URL, so clicking it starts ID verification with the given
        /// tracking source.
        /// </summary>
        public List<BodyItem> GetSecureInvoicingMessageBoxBodyItemsForOipSubmitted(string trackingSource)
        {
            return new List<BodyItem>
            {
                new()
                {
                    Paragraph = GetSecureInvoicingMessageBoxBodyForOipSubmitted(),
                    Links = new List<LinkItem>
                    {
                        new LinkItem
                        {
                            LinkText = Languages.SecureInvoicingMessageBox_IdVerificationLinkText,
                            LinkAction = RedirectToIdVerificationPage(trackingSource)
                        }
                    }
                }
            };
        }

        /// <summary>
        /// True only for an online NZ file with PendingAfterGrace status that is still on or before
        /// the grace-period end date.
        /// </summary>
        public bool ShouldShowNoExpiredMessageBoxForOipSubmitted()
        {
            // An unknown end date counts as outside the grace period, so the message is not shown.
            bool inGracePeriod = IsBeforeGracePeriodEndDate() ?? false;
            var isPendingInGrace =
                _context.OnlineRegistration.OnlinePaymentsRegistrationStatus ==
                OnlinePaymentsRegistrationStatus.PendingAfterGrace;
            var isPendingInGraceAndInGrace = isPendingInGrace && inGracePeriod;
            var showInNZ = _context.IsOnlineFile && _context.ComplianceRegion == ComplianceRegion.NZ &&
                           isPendingInGraceAndInGrace;

            return showInNZ;
        }

        /// <summary>
        /// A front-book file is an online NZ file that is NotRegistered and whose ControlFlow is
        /// ServicePreference; any other region, file kind, status or flow gives false.
        /// </summary>
        public bool IsFrontBook()
        {
            if (_context.ComplianceRegion == ComplianceRegion.NZ && _context.IsOnlineFile)
            {
                var regStatus = _context.OnlineRegistration.OnlinePaymentsRegistrationStatus;
                if (regStatus == OnlinePaymentsRegistrationStatus.NotRegistered)
                {
                    var controlFlow = _context.InvoiceControls.ControlFlow;
                    return controlFlow == ControlFlow.ServicePreference;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Decided by ControlFlow alone, with no region or registration check, so it can be true
        /// for a file where IsFrontBook is false.
        /// </summary>
        public bool IsBackBook()
        {
            var controlFlow = _context.InvoiceControls.ControlFlow;
            return controlFlow == ControlFlow.OnlineInvInstantly;
        }

        /// <summary>
        /// All three must hold: ServicePreference flow, email or link sharing set to false, and
        /// NotRegistered status. Switching off just one of the two sharing options is enough.
        /// </summary>
        public bool IsNewToInvoices()
        {
            var controlFlow = _context.InvoiceControls.ControlFlow;
            var nullControlFlow = controlFlow == ControlFlow.ServicePreference;
            var emptyShareEmailOrLink =
                _context.InvoiceControls.ShareEmail == false || _context.InvoiceControls.ShareLink == false;
            var notRegistered = _context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.NotRegistered;
            return nullControlFlow && emptyShareEmailOrLink && notRegistered;
        }
    
        /// <summary>
        /// Differs from the bulk-email box in taking title and body from the caller and in handling
        /// the result itself.
        /// </summary>
        public void ShowSecureInvoicingMessageBoxForFrontBook(string messageBoxTitle, string messageBody, string trackingSource)
        {
            string title = messageBoxTitle;
            var bodyItems = new List<BodyItem>
            {
                new BodyItem
                {
                    Paragraph = messageBody,
                    Links = new List<LinkItem>
                    {
                        new LinkItem
                        {
                            LinkText = Languages.SecureInvoicingMessageBox_HelpLinkText,
                            LinkUrl = GetSecureInvoicingHelpLink(),
                            LinkAction = RedirectToSecureInvoicingHelpPage()
                        }
                    }
                }
            };

            var buttons = new List<ModalDialogButton>();
            buttons.Add(new ModalDialogButton
            {
                Text = Languages.SecureInvoicingMessageBox_GetStartedButtonText,
                IsDefaultButton = true,
                DialogResult = DialogResult.OK
            });
            buttons.Add(new ModalDialogButton
            {
                Text = Languages.SecureInvoicingMessageBox_CancelButtonText,
                DialogResult = DialogResult.Cancel,
                IsCancelButton = true
            });

            var messageBoxImage = MessageBoxImage.Information;

            var result = XMessageBox.XMessageBox.ShowDialog(
                title: title,
                body: bodyItems,
                buttons: buttons,
                icon:messageBoxImage);

            // Only Get started leads to the upgrade redirect; cancel or any other result does
            // nothing.
            if (result == DialogResult.OK)
            {
                RedirectToUpgradeToSecureInvoicing(trackingSource);
            }
        }
        
        /// <summary>
        /// The one button returns the caller-supplied result, defaulting to OK, so the caller
        /// chooses what closing the dialog means.
        /// </summary>
        public DialogResult ShowUnableToDoSomeActionMessageBox(string messageBoxTitle, string messageBody, string trackingSource, DialogResult dialogResult = DialogResult.OK)
        {
            string title = messageBoxTitle;
            var bodyItems = new List<BodyItem>
            {
                new BodyItem
                {
                    Paragraph = messageBody,
                    Links = new List<LinkItem>
                    {
                        new LinkItem
                        {
                            LinkText = Languages.SecureInvoicingMessageBox_MyAccountLinkText,
                            LinkUrl = GetMyAccountUrl(trackingSource)
                        }
                    }
                }
            };

            var buttons = new List<ModalDialogButton>();
            buttons.Add(new ModalDialogButton
            {
                Text = Languages.OKButtonText,
                IsDefaultButton = true,
                DialogResult = dialogResult
            });
            var messageBoxImage = MessageBoxImage.Information;

            var result = XMessageBox.XMessageBox.ShowDialog(
                title: title,
                body: bodyItems,
                buttons: buttons,
                icon:messageBoxImage);
            return result;
        }
        
        /// <summary>
        /// The second paragraph has two plain URL links, help and My Account, with no click
        /// actions.
        /// </summary>
        public void ShowSecureInvoicingExpiredMessageBoxForBackBook(string messageBoxTitle, string trackingSource)
        {
            string title = messageBoxTitle;
            var bodyItems = new List<BodyItem>
            {
                new BodyItem()
                {
                    Paragraph = Languages.SecureInvoicingMessageBox_Expired_Content_Paragraph_1
                },
                new BodyItem
                {
                    Paragraph = Languages.SecureInvoicingMessageBox_Expired_Content_Paragraph_2,
                    Links = new List<LinkItem>
                    {
                        new LinkItem
                        {
                            LinkText = Languages.SecureInvoicingMessageBox_HelpLinkText,
                            LinkUrl = GetSecureInvoicingHelpLink()
                        },
                        new LinkItem
                        {
                            LinkText = Languages.SecureInvoicingMessageBox_MyAccountLinkText,
                            LinkUrl = GetMyAccountUrl(trackingSource)
                        }
                    }
                }
            };

            var buttons = new List<ModalDialogButton>();
            buttons.Add(new ModalDialogButton
            {
                Text = Languages.SecureInvoicingMessageBox_UpgradeNow,
                DialogResult = DialogResult.OK,
                IsDefaultButton = true
            });
            buttons.Add(new ModalDialogButton
            {
                Text = Languages.MessageBoxAlert_Close,
                DialogResult = DialogResult.Cancel,
                IsCancelButton = true
            });
            var messageBoxImage = MessageBoxImage.Information;

            var result = XMessageBox.XMessageBox.ShowDialog(
                    title: title,
                    body: bodyItems,
                    buttons: buttons,
                    icon:messageBoxImage);

            // Upgrade now (OK) starts the upgrade redirect; Close returns Cancel and nothing
            // further happens.
            if (result == DialogResult.OK)
            {
                RedirectToUpgradeToSecureInvoicing(trackingSource);
            }
        }

        /// <summary>
        /// Shown when a payment schedule needs online payments; signing up uses the same upgrade
        /// redirect as the secure-invoicing dialogs.
        /// </summary>
        public void ShowAddPaymentScheduleOnlinePaymentsRequiredDialog(string trackingSource)
        {
            string title = Languages.PartPayment_OnlinePaymentsRequiredDialog_Title;
            var bodyItems = new List<BodyItem>
            {
                new BodyItem
                {
                    Paragraph = Languages.PartPayment_OnlinePaymentsRequiredDialog_Body,
                    Links = new List<LinkItem>
                    {
                        new LinkItem
                        {
                            LinkText = Languages.PartPayment_OnlinePaymentsRequiredDialog_AboutOnlinePayments_LinkText,
                            LinkUrl = GetPaymentSchedulesHelpLink()
                        }
                    }
                }
            };

            // Cancel is added before Sign up, but Sign up is still the default button.
            var buttons = new List<ModalDialogButton>();
            buttons.Add(new ModalDialogButton
            {
                Text = Languages.MessageBoxAlert_Cancel,
                DialogResult = DialogResult.Cancel,
                IsCancelButton = true
            });
            buttons.Add(new ModalDialogButton
            {
                Text = Languages.PartPayment_OnlinePaymentsRequiredDialog_SignUp_Button,
                DialogResult = DialogResult.OK,
                IsDefaultButton = true
            });
            // This is the only dialog here that uses the question-warning icon rather than
            // Information.
            var messageBoxImage = MessageBoxImage.QestionWarning;

            var result = XMessageBox.XMessageBox.ShowDialog(
                    title: title,
                    body: bodyItems,
                    buttons: buttons,
                    icon:messageBoxImage);

            // Only the sign-up button leads on; its redirect is tagged with the caller's tracking
            // source.
            if (result == DialogResult.OK)
            {
                RedirectToUpgradeToSecureInvoicing(trackingSource);
            }
        }
    }
}
