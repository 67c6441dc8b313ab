/*
 * Sorts network, I/O and version failures from network-mode operations and shows a matching
 * warning. The bool Process first tries server-locator codes, which show their own dialog. It then
 * checks connection loss, logon failure, timeout, full disk and version mismatch in that order,
 * shows a dialog only on a match, and returns whether it did. The void Process checks only the
 * first three and always shows a dialog, keeping the caller's message when none match. The public
 * predicates accept null and look at the exception and at most its direct inner exception.
 */
using System;
using System.IO;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public static class NetworkOperationExceptionProcessor
    {
        public static bool ExceptionIsOfInterest(Exception e)
        {
            return NoInternetConnection(e) || (e is HuxleyVersionException);
        }

        /// <summary>
        /// exception must not be null: after the first checks, exception.InnerException is read
        /// directly.
        /// </summary>
        public static bool Process(Exception exception, IMessageBoxAlert messageBox, string extraData = null)
        {
            string message = null;
            if(ProcessServerLocatorException(exception, messageBox))
            {
                return true;
            }

            if (NoInternetConnection(exception) || (exception.InnerException != null && NoInternetConnection(exception.InnerException)))
            {
                message = Languages.NetworkMode_ConnectionLost;
            }
            else if (IoLogonFailure(exception))
            {
                // extraData fills the logon-failure message's placeholder, unlike the void
                // overload, which uses the exception's own message.
                message = string.Format(Languages.NetworkMode_LogonFailure, extraData);
            }
            else if (exception is TimeoutException || (exception.InnerException != null && exception.InnerException is TimeoutException))
            {
                message = Languages.NetworkMode_TimeoutError;
            }
            else if (IoFullDisk(exception))
            {
                message = Languages.NetworkMode_DiskFull;
            }
            else if (ProductVersionMismatch(exception))
            {
                message = Languages.Enum_ExceptionCode_ProductVersionMismatch;
            }

            if (message != null)
            {
                messageBox.Show(MessageBoxAlertType.Warning, message, null, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close);
            }

            // True means a dialog was shown for this exception, either here or by the
            // server-locator check.
            return message != null;
        }

        /// <summary>
        /// Always shows one dialog; message is the fallback text for exceptions that match none of
        /// the three checks.
        /// </summary>
        public static void Process(Exception exception, string message, IMessageBoxAlert messageBox)
        {
            if (NoInternetConnection(exception) || (exception.InnerException != null && NoInternetConnection(exception.InnerException)))
            {
                message = Languages.NetworkMode_ConnectionLost;
            }
            else if (IoLogonFailure(exception))
            {
                message = string.Format(Languages.NetworkMode_LogonFailure, exception.Message);
            }
            else if (exception is TimeoutException || (exception.InnerException != null && exception.InnerException is TimeoutException))
            {
                message = Languages.NetworkMode_TimeoutError;
            }

            messageBox.Show(MessageBoxAlertType.Warning, message, null, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close);
        }

        public static bool NoInternetConnection(Exception e)
        {
            return e != null && new CommunicationExceptionHandler().IsCommunicationException(e);
        }

        public static bool IoLogonFailure(Exception e)
        {
            if (e == null) return false;

            // Only the exception itself or its direct inner exception is examined, and only when
            // that one is an IOException.
            var ioException = e is IOException
                ? e.Message
                : (e.InnerException is IOException
                    ? (e.InnerException as IOException).Message
                    : null);
            return ioException != null && MessageIsLogonFailureRelated(ioException);
        }

        private static bool MessageIsLogonFailureRelated(string msg)
        {
            // Matching is a lower-cased substring test, so a message such as "Logon failure:
            // unknown user name or bad password" matches on two phrases.
            return msg.ToLower().Contains("logon failure") || msg.ToLower().Contains("the trust relationship") ||
                   msg.ToLower().Contains("user name or password");
        }

        public static bool IoFullDisk(Exception e)
        {
            // Unlike IoLogonFailure, this checks only the inner exception, so an IOException
            // passed directly never counts as a full disk.
            return e != null && (e.InnerException is IOException && (e.InnerException as IOException).Message.ToLower().Contains("not enough space on the disk"));
        }

        public static bool ProductVersionMismatch(Exception e)
        {
            if (e == null) return false;
            var huxleyException = e as HuxleyApplicationException;
            if (huxleyException == null) return false;
            return (huxleyException.ExceptionCode == ExceptionCodes.ProductVersionMismatch);
        }

        public static bool ProcessServerLocatorException(Exception e, IMessageBoxAlert messageBox)
        {
            if (e == null) return false;
            var huxleyException = e as HuxleyApplicationException;
            if (huxleyException == null) return false;

            // Each of these four codes shows its own localised text under the unable-to-connect
            // title and reports the exception as handled, so the bool Process returns at once.
            switch (huxleyException.ExceptionCode)
            {
                case ExceptionCodes.ConnectionInformationNotAvailable:
                case ExceptionCodes.NoConnectionMethodAvailable:
                case ExceptionCodes.NoConnectionInformationAvailable:
                case ExceptionCodes.NoConnectionMethodForCompany:
                    messageBox.Show(MessageBoxAlertType.Warning, huxleyException.ExceptionCode.GetLocalisedText(), Languages.UnableToConnectTitle, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close);
                    return true;
                default:
                    return false;
            }
        }

        public enum FailedConnectionReason
        {
            None = 0,
            VersionMismatch = 1,
            NoEndpoint = 2
        };
    }
}
