/*
 * Turns sign-in failures into log entries and user-facing message boxes. The public Handle logs
 * the failure, then dispatches by exception type to overloads for OAuth, message-security and
 * fault exceptions. Anything else is rethrown unless it is recognised as a communication error.
 * Several paths fall back to TryOpenLocalFile, which succeeds only for a cloud company file name;
 * when it fails they either rethrow or show a no-local-copy message. The locked-account path
 * parses the fault reason as XML into the shared _document field, which GetTimeoutDuration then
 * reads, so those two calls must run in that order on the same instance.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Security;
using AR.Common.oAuth;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using System.Windows.Forms;
using System.Xml;
using ILogger = VALNEVIK.Huxley.VersionIndependent.Utilities.Logging.ILogger;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class AuthenticationExceptionHandler : IAuthenticationExceptionHandler
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private const string MyoxExt = ".myox";
        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly IOnlineCompanyFileHelper _onlineCompanyFileHelper;
        private readonly IUIContext _context;
        /// <summary>
        /// Replaced on every IsValidXml call, even when parsing fails, and read afterwards by
        /// GetTimeoutDuration.
        /// </summary>
        private XmlDocument _document;

        public AuthenticationExceptionHandler(IUIContext context, IOnlineCompanyFileHelper onlineCompanyFileHelper,
            IMessageBoxAlert messageBoxAlert = null)
        {
            _context = context;
            _onlineCompanyFileHelper = onlineCompanyFileHelper;
            // A null alert falls back to a real message box; callers pass one only to redirect the
            // prompts.
            _messageBoxAlert = messageBoxAlert ?? new MessageBoxAlert();
        }

        public void Handle(Exception ex, string userName = null, CompanyFileInformation companyFileInfo = null)
        {
            // Logging happens first for every exception, including ones that are rethrown below.
            Logger.ErrorException($"Failed to authenticate user {userName}", ex);

            // Specific types are tested before the generic communication check, so an OAuth,
            // message-security or fault exception always takes its own overload even if it would
            // also count as a communication error.
            if (ex is OAuthException authException)
            {
                Handle(authException, companyFileInfo);
                return;
            }

            if (ex is MessageSecurityException securityException)
            {
                Handle(securityException, companyFileInfo);
                return;
            }

            if (ex is FaultException faultException)
            {
                Handle(faultException, companyFileInfo);
                return;
            }

            var communicationHandler = new CommunicationExceptionHandler();
            // Anything that is not a communication error goes back to the caller unhandled.
            if (!communicationHandler.IsCommunicationException(ex)) throw ex;    

            // For a communication error, the message is shown only when TryOpenLocalFile returns
            // false, that is when no file info was given or the name is not a cloud file.
            if (!TryOpenLocalFile(companyFileInfo))
            {
                communicationHandler.ShowMessageOnlineFileWithNoLocalCopy(_messageBoxAlert);
            }
           
        }

        private void Handle(OAuthException oex, CompanyFileInformation companyFileInfo = null)
        {
            switch (oex.ErrorCode)
            {
                case OAuthErrorCode.AUTHENTICATION:
                    FeedbackOnAuthenticationFailure();
                    break;
                case OAuthErrorCode.ACCOUNT_PROBLEM:
                    FeedbackOnLockedAccount();
                    break;
                case OAuthErrorCode.TOKEN_FAILURE:
                    FeedbackOnMultipleTokenFailure();
                    break;
                // Unlisted OAuth codes are handled like the outer method handles other exceptions.
                // A communication error falls to the local-file check; anything else gets the
                // generic sign-in failure message.
                default:
                    var communicationHandler = new CommunicationExceptionHandler();
                    if (communicationHandler.IsCommunicationException(oex))
                    {
                        // When TryOpenLocalFile succeeds, no message is shown here; the break just
                        // ends the switch.
                        if (!TryOpenLocalFile(companyFileInfo))
                        {
                            communicationHandler.ShowMessageOnlineFileWithNoLocalCopy(_messageBoxAlert);
                            return;
                        }
                    }
                    else
                    {
                        FeedbackOnUnknownAuthenticationFailure();
                    }
                    break;
            }
        }

        private void Handle(MessageSecurityException ex, CompanyFileInformation companyFileInfo = null)
        {
            // The inner exception may be absent or of another type; both checks below return false
            // for null.
            var faultException = ex.InnerException as FaultException;

            // Account locking is examined only when the fault is not a plain authentication
            // failure.
            if (IsAuthenticationFailure(faultException))
            {
                FeedbackOnAuthenticationFailure();
            }
            else if (IsAccountLocked(faultException))
            {
                try
                {
                    // GetTimeoutDuration throws InvalidDataException when the XML lacks the
                    // locked-account markers. That case is caught below, and the formatted message
                    // is not shown.
                    var timeout = GetTimeoutDuration();
                    var message = string.Format(Languages.CloudSignIn_UserAccountLocked, timeout);
                    Logger.Error(message);
                    _messageBoxAlert.Show(MessageBoxAlertType.Error, message);
                }
                catch (System.IO.InvalidDataException dataException)
                {
                    // The generic sign-in message below is still shown.
                    Logger.ErrorException("The fault reason does not describe a locked account", dataException);
                }
            }

            if (IsMessageSecurityException(ex))
            {
                FeedbackOnUnknownAuthenticationFailure();
            }
            else if (!TryOpenLocalFile(companyFileInfo))
            {
                throw ex;
            }
        }

        private void Handle(FaultException ex, CompanyFileInformation companyFileInfo = null)
        {

            // Shows the same texts as FeedbackOnAuthenticationFailure but does not log them; the
            // public Handle has already logged the failure.
            if (IsAuthenticationFailure(ex))
            {
                _messageBoxAlert.Show(MessageBoxAlertType.Error,
                    Languages.CloudSignIn_LoginError,
                    Languages.CloudSignIn_LoginError_Title,
                    MessageBoxAlertButtons.OK,
                    null,
                    Languages.MessageBoxAlert_Close);
            }
            else if (!TryOpenLocalFile(companyFileInfo))
            {
                throw ex;
            }
        }

        /// <summary>
        /// Parses into the shared _document as a side effect; the bool result only says whether
        /// LoadXml threw.
        /// </summary>
        private bool IsValidXml(string xmlString)
        {
            var valid = true;
            _document = new XmlDocument();
            try
            {
                _document.LoadXml(xmlString);
            }
            catch (Exception)
            {
                valid = false;
            }
            return valid;
        }

        private string GetTimeoutDuration()
        {
            // Both queries require exactly one matching node; zero or several matches fall through
            // to the exception. The failure-code text is lower-cased before it is compared with
            // the constant.
            var accountStatusNodes = _document.SelectNodes(Constants.CloudSignIn_FailureCode_XPath);
            if (accountStatusNodes != null && accountStatusNodes.Count == 1
                && accountStatusNodes[0].InnerText.ToLower() == Constants.CloudSignIn_AccountLocked)
            {
                var accountStatus = _document.SelectNodes(Constants.CloudSignIn_AccountStatus_XPath);
                if (accountStatus != null && accountStatus.Count == 1
                    && accountStatus[0].Attributes != null
                    && accountStatus[0].Attributes[Constants.CloudSignIn_Attribute_Locked].Value.Equals(bool.TrueString, StringComparison.InvariantCultureIgnoreCase))
                {
                    var lockedDurationString = accountStatus[0].Attributes[Constants.CloudSignIn_Attribute_LockedDuration].Value;
                    TimeSpan lockedDuration;
                    // A duration in TimeSpan form becomes whole minutes with group separators. For
                    // example, "01:30:00" gives 90 and returns "90", and "1.01:00:00" gives 1500
                    // and returns "1,500" under an English culture. Unparseable text is returned
                    // unchanged.
                    if (TimeSpan.TryParse(lockedDurationString, out lockedDuration))
                        return $"{lockedDuration.TotalMinutes:N0}";
                    return lockedDurationString;
                }
            }
            throw new System.IO.InvalidDataException("The xml document received is invalid");
        }
        
        /// <summary>
        /// Matches a fault whose code is Sender with a FailedAuthentication subcode; null
        /// exceptions and faults without a subcode do not match.
        /// </summary>
        private static bool IsAuthenticationFailure(FaultException exception) =>
            exception != null && exception.Code.Name == "Sender" &&
            exception.Code.SubCode != null && exception.Code.SubCode.Name == "FailedAuthentication";

        /// <summary>
        /// Only checks that the fault reason parses as XML; GetTimeoutDuration later decides
        /// whether it actually describes a locked account.
        /// </summary>
        private bool IsAccountLocked(FaultException exception) => exception != null && IsValidXml(exception.Reason.ToString());

        private static bool IsMessageSecurityException(Exception exception) => exception is MessageSecurityException;

        private void FeedbackOnUnknownAuthenticationFailure()
        {
            Logger.Error(Languages.Cloud_UnableToSignOn);
            _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.Cloud_UnableToSignOn, null, MessageBoxAlertButtons.OK, null, "Close");
        }

        private void FeedbackOnAuthenticationFailure()
        {
            Logger.Error(Languages.CloudSignIn_LoginError);
            _messageBoxAlert.Show(MessageBoxAlertType.Error,
                Languages.CloudSignIn_LoginError,
                Languages.CloudSignIn_LoginError_Title,
                MessageBoxAlertButtons.OK,
                null,
                Languages.MessageBoxAlert_Close);
        }

        private void FeedbackOnMultipleTokenFailure()
        {
            Logger.Error(Languages.InvalidLoginMessage);
            _messageBoxAlert.Show(MessageBoxAlertType.Error,
                Languages.InvalidLoginMessage,
                Languages.CloudSignIn_LoginError_Title,
                MessageBoxAlertButtons.OK,
                null,
                Languages.MessageBoxAlert_Close);
        }

        private void FeedbackOnLockedAccount()
        {
            // This fixed value fills the same placeholder that GetTimeoutDuration supplies on the
            // message-security path.
            var maximumTimeout = 20;
            Logger.Error(Languages.CloudSignIn_UserAccountLocked);
            _messageBoxAlert.ShowErrorMessage(string.Format(Languages.CloudSignIn_UserAccountLocked, maximumTimeout));
        }

        private bool TryOpenLocalFile(CompanyFileInformation companyFileInfo)
        {
            // Returns true for any non-null info whose name is a cloud file; no file is opened and
            // no other check is made here.
            if (companyFileInfo == null) { return false; }
            if (!CompanyFileConstants.IsCloudFile(companyFileInfo.CompanyFileName)) { return false; }

            return true;
        }
    }
}
