using System;
using System.Windows.Forms;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class MessageBoxAlertExtensions
    {
        /// <summary>An alert with one button, named closeButtonText.</summary>
        public static DialogResult Show(this IMessageBoxAlert alert, MessageBoxAlertType type, string message, string title, string closeButtonText)
        {
            return alert.Show(type, message, title, MessageBoxAlertButtons.OK, closeButtonText);
        }

        /// <summary>Shows the exception's message as an error, first logging the exception when asked.</summary>
        public static DialogResult ShowErrorMessage(this IMessageBoxAlert alert, Exception exception, bool logException)
        {
            if (logException)
            {
                LogManager.GetCurrentClassLogger().LogException(LogLevel.Error, exception.Message, exception);
            }
            return alert.ShowErrorMessage(exception.Message);
        }

        /// <summary>An alert whose link runs several actions in order; the link is offered as with any alert.</summary>
        public static DialogResult Show(this IMessageBoxAlert alert, MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
            string button1Text, string button2Text, string button3Text, string linkText, System.Collections.Generic.IList<Action> linkActions)
        {
            return alert.Show(type, message, title, buttons, button1Text, button2Text, button3Text, linkText, 0, 0, () =>
            {
                foreach (var action in linkActions)
                {
                    action();
                }
            });
        }

        /// <summary>An alert whose link is shown in a format of its own; the link is offered as with any alert.</summary>
        public static DialogResult Show(this IMessageBoxAlert alert, MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
            string button1Text, string button2Text, string button3Text, string hyperLinkText, MessageBoxAlertFormat hyperLinkFormat, MessageBoxAlertColor hyperLinkColor, Action hyperLinkAction)
        {
            return alert.Show(type, message, title, buttons, button1Text, button2Text, button3Text, hyperLinkText, 0, 0, hyperLinkAction);
        }

        /// <summary>
        /// An alert of a heading and a text part of which is a link (its start and length in the
        /// text) to a help page; without a page the text is shown alone.
        /// </summary>
        public static DialogResult Show(this IMessageBoxAlert alert, MessageBoxAlertType type, string heading, MessageBoxAlertButtons buttons,
            string button1Text, string button2Text, string button3Text, string text, int linkStart, int linkLength, string linkUrl)
        {
            var message = heading + Environment.NewLine + Environment.NewLine + text;
            if (string.IsNullOrEmpty(linkUrl) || linkLength <= 0 || linkStart < 0 || linkStart + linkLength > text.Length)
            {
                return alert.Show(type, message, null, buttons, button1Text, button2Text, button3Text);
            }
            return alert.Show(type, message, null, buttons, button1Text, button2Text, button3Text, text.Substring(linkStart, linkLength), 0, 0, linkUrl);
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
