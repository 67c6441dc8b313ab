/*
 * Tells whether an exception is a communication failure and shows related messages through a
 * supplied message box. Only the online-file-with-local-copy message returns a DialogResult.
 */
using System;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface ICommunicationExceptionHandler
    {
        bool IsCommunicationException(Exception exception);
        DialogResult ShowMessageOnlineFileWithLocalCopy(IMessageBoxAlert messageBox);
        void ShowMessageOnlineFileWithNoLocalCopy(IMessageBoxAlert messageBox);
        void ShowMessageNetworkFile(IMessageBoxAlert messageBox);
    }
}
