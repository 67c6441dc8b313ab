/*
 * Classifies an exception as a connection failure and shows one of three "unable to connect"
 * message boxes: two for online files, with a more-information link drawn at fixed coordinates,
 * and a plain one for network files. The class holds no state besides those coordinates, so
 * callers pass in the message box each time.
 */
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Windows.Forms;
using AR.Common.oAuth;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class CommunicationExceptionHandler : ICommunicationExceptionHandler
    {
        /// <summary>
        /// Passed as the X and Y of the more-information link in both online-file messages; never
        /// changed within the class.
        /// </summary>
        private Point _noInternetConnectionLinkCoordinates = new Point(25, 104);

        public bool IsCommunicationException(System.Exception exception)
        {
            // Type checks also match subclasses of these exception types.
            if (exception is CommunicationException || exception is SocketException || exception is System.TimeoutException || exception is System.Net.WebException)
            {
                return true;
            }

            // An OAuthException counts for the networking or Unknown codes, or for a web-exception
            // code with status 502 Bad Gateway or 504 Gateway Timeout; any other OAuth error
            // returns false.
            if (exception is OAuthException outhEx && (outhEx.ErrorCode == OAuthErrorCode.AuthorisationExceptionNetworking || outhEx.ErrorCode == OAuthErrorCode.Unknown || (outhEx.ErrorCode == OAuthErrorCode.WebExceptionWebException && (outhEx.HttpStatusCode == HttpStatusCode.BadGateway || outhEx.HttpStatusCode == HttpStatusCode.GatewayTimeout))))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Returns the dialog result so the caller can act on it, with the OK button relabelled to
        /// view the read-only file.
        /// </summary>
        public DialogResult ShowMessageOnlineFileWithLocalCopy(IMessageBoxAlert messageBox)
        {
            return messageBox.Show(MessageBoxAlertType.Warning, Languages.Cloud_InternetError_UnableToConnect_WithLocalFile, Languages.UnableToConnect, MessageBoxAlertButtons.OKCancel, Languages.MessageBoxAlert_ViewReadOnlyFile, null, Languages.MessageBoxAlert_Close, Languages.Cloud_InternetError_UnableToConnect_MoreInformationLink, _noInternetConnectionLinkCoordinates.X, _noInternetConnectionLinkCoordinates.Y, Constants.Cloud_InternetError_NoInternetLink);
        }

        /// <summary>
        /// Only a Close button is offered, so no result is returned.
        /// </summary>
        public void ShowMessageOnlineFileWithNoLocalCopy(IMessageBoxAlert messageBox)
        {
            messageBox.Show(MessageBoxAlertType.Information, Languages.Cloud_InternetError_UnableToConnect_NoLocalFile, Languages.UnableToConnect, MessageBoxAlertButtons.Close, null, Languages.MessageBoxAlert_Close, null, Languages.Cloud_InternetError_UnableToConnect_MoreInformationLink, _noInternetConnectionLinkCoordinates.X, _noInternetConnectionLinkCoordinates.Y, Constants.Cloud_InternetError_NoInternetLink);
        }

        public void ShowMessageNetworkFile(IMessageBoxAlert messageBox)
        {
            // Network files get no help link.
            messageBox.Show(MessageBoxAlertType.Information, Languages.NetworkMode_ConnectionLost, Languages.UnableToConnect, MessageBoxAlertButtons.Close, null, Languages.MessageBoxAlert_Close);
        }
    }
}
