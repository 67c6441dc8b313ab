/*
 * Declares the alert overloads the UI calls through an interface, each returning the DialogResult
 * of the user's answer. MessageBoxAlert is the WinForms implementation.
 */
using System;
using System.Windows.Forms;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>Shows alerts to the user; tests can pass their own.</summary>
    public interface IMessageBoxAlert
    {
        /// <summary>
        /// Every parameter here has a default, so Show() with no arguments is an information alert
        /// with an OK button and no message, title or link.
        /// </summary>
        DialogResult Show(MessageBoxAlertType messageType = MessageBoxAlertType.Information, string message = null, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK,
            string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null);
        DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
            string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl);
        DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
            string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null);
        DialogResult ShowErrorMessage(string message);
        DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons);
        DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type);
    }
}
