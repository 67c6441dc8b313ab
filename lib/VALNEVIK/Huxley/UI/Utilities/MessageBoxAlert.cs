/*
 * Shows alerts through the WinForms MessageBox, or through a small dialog built on the spot when
 * buttons need their own texts. The static Show overloads do the work: most funnel into the first
 * one, which chooses between a Yes/No link question, the custom dialog and a plain message box.
 * The interface members forward to these overloads. GetButtons and GetIcon turn this program's
 * button and alert enums into the WinForms ones. A missing title falls back to the application's
 * product name.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.Utilities.Win32;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>
    /// Alerts shown in a WinForms message box. A link action is offered as a Yes/No question
    /// under the message: Yes runs it. Buttons given texts bear them.
    /// </summary>
    public class MessageBoxAlert : IMessageBoxAlert
    {
        public static DialogResult Show(MessageBoxAlertType type, string message, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK,
            string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null)
        {
            var caption = title ?? Application.ProductName;
            // With a link action the box always has Yes and No buttons, whatever buttons were
            // asked for. The answer is returned after the action, if chosen, has run.
            if (linkAction != null)
            {
                var answer = MessageBox.Show(message + Environment.NewLine + Environment.NewLine + "Open the " + (linkText ?? "link") + "?",
                    caption, MessageBoxButtons.YesNo, GetIcon(type));
                if (answer == DialogResult.Yes)
                {
                    linkAction();
                }
                return answer;
            }
            // Any non-empty button text sends the alert to the custom dialog. With none, the
            // standard box shows the mapped buttons and icon.
            return new[] { button1Text, button2Text, button3Text }.Any(t => !string.IsNullOrEmpty(t))
                ? ShowNamedButtons(message, caption, type, buttons, button1Text, button2Text, button3Text)
                : MessageBox.Show(message, caption, GetButtons(buttons), GetIcon(type));
        }

        /// <summary>
        /// A message whose buttons bear the texts given (those not empty), in order. By its place a button
        /// answers OK, No or Cancel; the first answers Yes where the buttons are yes, no (Record of the pay run's question) and cancel,
        /// but OK on an error's or warning's yes-no (Check Payroll Details, Try again), and Cancel where it is a learn-more.
        /// </summary>
        private static DialogResult ShowNamedButtons(string message, string caption, MessageBoxAlertType type, MessageBoxAlertButtons buttons, params string[] texts)
        {
            var yes = buttons == MessageBoxAlertButtons.YesNoCancel || buttons == MessageBoxAlertButtons.YesNoCancelOr || buttons == MessageBoxAlertButtons.YesCancel
                || buttons == MessageBoxAlertButtons.YesNo && type != MessageBoxAlertType.Error && type != MessageBoxAlertType.Warning;
            // For example, YesNo with type Error gives the answers OK, No and Cancel, while the
            // same buttons with type Question give Yes, No and Cancel.
            var answers = new[] { yes ? DialogResult.Yes : buttons == MessageBoxAlertButtons.LearnMoreCancelClose ? DialogResult.Cancel : DialogResult.OK, DialogResult.No, DialogResult.Cancel };
            // The form sizes itself to its content and closes when a button with a DialogResult is
            // clicked. Closing it from the title bar answers Cancel.
            using (var form = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink })
            {
                var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(12) };
                // A maximum width of 480 with height 0 makes long messages wrap instead of
                // widening the form.
                panel.Controls.Add(new Label { Text = message, AutoSize = true, MaximumSize = new System.Drawing.Size(480, 0) });
                var row = new FlowLayoutPanel { AutoSize = true };
                // Texts are paired with answers by position before empty ones are dropped. So with
                // the texts "Save", "" and "Close", Save takes the first answer and Close answers
                // Cancel.
                row.Controls.AddRange(texts.Select((text, i) => (text, answer: answers[i])).Where(b => !string.IsNullOrEmpty(b.text)).Select(b => new Button { Text = b.text, DialogResult = b.answer, AutoSize = true }).ToArray());
                panel.Controls.Add(row);
                form.Controls.Add(panel);
                return form.ShowDialog();
            }
        }

        /// <summary>A message with a link: opening it runs the link's actions in order.</summary>
        public static DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
            string button1Text, string button2Text, string button3Text, string linkText, System.Collections.Generic.IList<Action> linkActions, IWin32Window owner = null, bool showButtonTexts = true, bool topMost = false)
        {
            // The list is read only when the user answers Yes, and the link sits at position 0, 0.
            return Show(type, message, title, buttons, button1Text, button2Text, button3Text, linkText, 0, 0, () =>
            {
                // Actions run in list order, and one that throws stops the rest.
                foreach (var action in linkActions)
                {
                    action();
                }
            });
        }

        public static DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons)
        {
            // Goes to the first overload with no title, texts or link, so the box gets the product
            // name caption and standard buttons.
            return Show(type, message, null, buttons);
        }

        public static DialogResult Show(string text, string caption, MessageBoxAlertButtons buttons)
        {
            // The caption is used exactly as given and no icon is shown.
            return MessageBox.Show(text, caption, GetButtons(buttons));
        }

        public static DialogResult Show(MessageBoxAlertType type, string message, string title, IWin32Window owner)
        {
            return MessageBox.Show(owner, message, title ?? Application.ProductName, MessageBoxButtons.OK, GetIcon(type));
        }

        /// <summary>
        /// A message box whose buttons stand for the given texts: the texts that are not empty are
        /// listed under the message against the standard buttons they stand for, in order.
        /// </summary>
        public static DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
            string button1Text, string button2Text, string button3Text, string helpTopic, IWin32Window owner, object options, bool showButtonTexts, bool topMost)
        {
            // Yes-style sets label their texts Yes, No and Cancel. Every other set labels them OK
            // and Cancel, so Zip leaves out a third text there.
            var results = buttons == MessageBoxAlertButtons.YesNoCancel || buttons == MessageBoxAlertButtons.YesNo || buttons == MessageBoxAlertButtons.YesCancel ? new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }
                : new[] { DialogResult.OK, DialogResult.Cancel };
            // Empty texts are skipped before pairing and ampersands are removed, so "&Save" is
            // listed as Save.
            var texts = new[] { button1Text, button2Text, button3Text }.Where(t => !string.IsNullOrEmpty(t)).Select(t => t.Replace("&", string.Empty));
            // For YesNoCancel with the texts "&Save", "" and "Discard", the legend reads "Yes:
            // Save" then "No: Discard", because pairing follows the order of the remaining texts.
            var legend = string.Join(Environment.NewLine, texts.Zip(results, (text, result) => result + ": " + text));
            // The legend is added after a blank line only when showButtonTexts is set and at least
            // one text remains.
            var shown = showButtonTexts && legend.Length > 0 ? message + Environment.NewLine + Environment.NewLine + legend : message;
            return MessageBox.Show(owner, shown, title ?? Application.ProductName, GetButtons(buttons), GetIcon(type));
        }

        /// <summary>A message that can be turned off: answering Yes to not showing it again runs the given action.</summary>
        public static DialogResult Show<TAction>(MessageBoxAlertType type, string message, string title, TAction doNotShowAgain) where TAction : Delegate
        {
            // The question is appended to the message, so the box always has Yes and No buttons.
            var answer = MessageBox.Show(message + Environment.NewLine + Environment.NewLine + "Don't show this message again?", title ?? Application.ProductName, MessageBoxButtons.YesNo, GetIcon(type));
            if (answer == DialogResult.Yes)
            {
                // DynamicInvoke passes no arguments, so the delegate must take none. An exception
                // inside it reaches the caller wrapped in a TargetInvocationException.
                doNotShowAgain.DynamicInvoke();
            }
            return answer;
        }

        public static DialogResult ShowError(string message)
        {
            // Resolves to the first overload with every optional parameter left at its default:
            // error icon, OK button and the product name caption.
            return Show(MessageBoxAlertType.Error, message);
        }

        /// <summary>As Show with a link action, the link opening the given web address.</summary>
        public static DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
            string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl)
        {
            // The URL is captured and passed to Win32Wrapper.LaunchWebBrowser only if the user
            // answers Yes.
            return Show(type, message, title, buttons, button1Text, button2Text, button3Text, linkText, linkX, linkY,
                () => Win32Wrapper.LaunchWebBrowser(linkUrl));
        }

        DialogResult IMessageBoxAlert.Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
            string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, Action linkAction)
        {
            return Show(type, message, title, buttons, button1Text, button2Text, button3Text, linkText, linkX, linkY, linkAction);
        }

        DialogResult IMessageBoxAlert.Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
            string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl)
        {
            return Show(type, message, title, buttons, button1Text, button2Text, button3Text, linkText, linkX, linkY, linkUrl);
        }

        /// <summary>
        /// Here caption comes first and type last; caption becomes the title of the same call the
        /// other three-argument overload makes.
        /// </summary>
        DialogResult IMessageBoxAlert.Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type)
        {
            return Show(type, message, caption, buttons);
        }

        DialogResult IMessageBoxAlert.Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons)
        {
            return Show(type, message, null, buttons);
        }

        /// <summary>A plain message box over the owner window; the standard buttons keep their own text.</summary>
        DialogResult IMessageBoxAlert.Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
            string helpTopic, string okText, string cancelText, IWin32Window owner, object options)
        {
            return MessageBox.Show(owner, message, title ?? Application.ProductName, GetButtons(buttons), GetIcon(type));
        }

        public DialogResult ShowErrorMessage(string message)
        {
            return ShowError(message);
        }

        private static MessageBoxButtons GetButtons(MessageBoxAlertButtons buttons)
        {
            // Sets without a WinForms match are folded onto another set. YesCancel shows Yes and
            // No, so its second button answers No. ContinueAbort shows OK and Cancel.
            // OkRetryCancelHelp, RetryNoCancel and YesNoCancelOr show Yes, No and Cancel.
            switch (buttons)
            {
                case MessageBoxAlertButtons.OKCancel:
                case MessageBoxAlertButtons.ContinueAbort:
                    return MessageBoxButtons.OKCancel;
                case MessageBoxAlertButtons.YesNo:
                case MessageBoxAlertButtons.YesCancel:
                    return MessageBoxButtons.YesNo;
                case MessageBoxAlertButtons.YesNoCancel:
                case MessageBoxAlertButtons.OkRetryCancelHelp:
                case MessageBoxAlertButtons.RetryNoCancel:
                case MessageBoxAlertButtons.YesNoCancelOr:
                    return MessageBoxButtons.YesNoCancel;
                case MessageBoxAlertButtons.Retry:
                case MessageBoxAlertButtons.RetryCancel:
                    return MessageBoxButtons.RetryCancel;
                // None, OKCancelHelp, Close, Cancel, ButtonOne, LearnMoreCancelClose and the OK
                // aliases all get a single OK button.
                default:
                    return MessageBoxButtons.OK;
            }
        }

        private static MessageBoxIcon GetIcon(MessageBoxAlertType type)
        {
            switch (type)
            {
                case MessageBoxAlertType.Warning:
                    return MessageBoxIcon.Warning;
                case MessageBoxAlertType.Exclamation:
                    return MessageBoxIcon.Exclamation;
                case MessageBoxAlertType.Error:
                    return MessageBoxIcon.Error;
                case MessageBoxAlertType.Question:
                    return MessageBoxIcon.Question;
                case MessageBoxAlertType.Information:
                    return MessageBoxIcon.Information;
                // OK, Message and Common show no icon. Aliases such as Critical share their base
                // member's value, and so its icon.
                default:
                    return MessageBoxIcon.None;
            }
        }
    }
}
