using System;
using System.Windows.Forms;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class MessageBoxAlertExtensions
    {
        /// <summary>Shows the exception's message as an error, first logging the exception when asked.</summary>
        public static DialogResult ShowErrorMessage(this IMessageBoxAlert alert, Exception exception, bool logException)
        {
            if (logException)
            {
                LogManager.GetCurrentClassLogger().LogException(LogLevel.Error, exception.Message, exception);
            }
            return alert.ShowErrorMessage(exception.Message);
        }

        /// <summary>An alert with one button, captioned as given.</summary>
        public static DialogResult Show(this IMessageBoxAlert alert, MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string buttonOneText)
        {
            return alert.Show(type, message, title, buttons, button1Text: buttonOneText);
        }

        /// <summary>An alert with a cancel button captioned as given, and what its links do.</summary>
        public static DialogResult Show(this IMessageBoxAlert alert, MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string cancelButtonText, Action[] buttonActions = null)
        {
            return alert.Show(type, message, title, buttons, null, null, cancelButtonText, null, buttonActions);
        }

        /// <summary>An alert whose text from linkPosition, linkLength characters long, links to the address.</summary>
        public static DialogResult Show(this IMessageBoxAlert alert, MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string button1Text, string button2Text,
            string hyperlink, int linkPosition, int linkLength, string hyperlinkUrl)
        {
            return alert.Show(type, message, title, buttons, button1Text, button2Text, null, hyperlink, linkPosition, linkLength, hyperlinkUrl);
        }
    }
}
