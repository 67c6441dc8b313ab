/*
 * Builds a fixed-size WinForms dialog from paragraphs, links and caller-defined buttons. It shows
 * the dialog either modally, returning the clicked button's DialogResult, or modelessly, running
 * the clicked button's action. CreateForm lays out the text and an empty bottom panel named
 * "Buttons", and AddButton finds that panel by name, so the two must agree on the name. The icon
 * follows the MessageBoxImage given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox
{
    /// <summary>A dialog of paragraphs, each with its links, and buttons of the caller's own text.</summary>
    public static class XMessageBox
    {
        public static DialogResult ShowDialog(string title, List<BodyItem> body, List<ModalDialogButton> buttons, MessageBoxImage icon = MessageBoxImage.Information)
        {
            using (var dialog = CreateForm(title, body, icon))
            {
                // Buttons are added in reverse because the panel flows right to left: a list of
                // [Yes, No] adds No, then Yes, which shows Yes on the left and No on the right, in
                // the list's order.
                foreach (var b in buttons.AsEnumerable().Reverse())
                {
                    var button = AddButton(dialog, b.Text, b.IsDefaultButton);
                    // A button with a DialogResult closes the modal form with that result, so no
                    // click handler is needed; closing the window instead returns Cancel.
                    button.DialogResult = b.DialogResult;
                    if (b.IsCancelButton) dialog.CancelButton = button;
                }
                return dialog.ShowDialog();
            }
        }

        /// <summary>Shows the message without waiting; a button runs its action, if any, and closes the message.</summary>
        public static void Show(string title, List<BodyItem> body, List<ModelessDialogButton> buttons, MessageBoxImage msgImage = MessageBoxImage.Information)
        {
            var dialog = CreateForm(title, body, msgImage);
            foreach (var b in buttons.AsEnumerable().Reverse())
            {
                // The dialog closes before the action runs, so an action that opens another
                // message does so after this one has closed.
                AddButton(dialog, b.Text, b.IsDefaultButton).Click += (s, e) =>
                {
                    dialog.Close();
                    b.Action?.Invoke();
                };
            }
            // Nothing else holds the modeless form, so it disposes itself once closed.
            dialog.FormClosed += (s, e) => dialog.Dispose();
            dialog.Show();
        }

        private static Form CreateForm(string title, List<BodyItem> body, MessageBoxImage image)
        {
            // Question maps to the question icon, and Warning and QestionWarning to the warning
            // icon; every other value, including SecureInvoicingNonExpired and TapToPayOnboarding,
            // gets the information icon.
            var dialog = new Form { Text = title, Icon = image == MessageBoxImage.Question ? SystemIcons.Question : image == MessageBoxImage.Warning || image == MessageBoxImage.QestionWarning ? SystemIcons.Warning : SystemIcons.Information, Width = 440, Height = 240, StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false };
            var text = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(12), FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            foreach (var item in body)
            {
                // A zero maximum height with a 390-pixel width lets long paragraphs wrap downward,
                // and the panel scrolls once they outgrow the dialog.
                text.Controls.Add(new Label { Text = item.Paragraph, MaximumSize = new Size(390, 0), AutoSize = true });
                // A paragraph with null links shows only its text.
                foreach (var link in item.Links ?? new List<LinkItem>())
                {
                    var label = new LinkLabel { Text = link.LinkText, AutoSize = true };
                    label.LinkClicked += (s, e) => OpenLink(link);
                    text.Controls.Add(label);
                }
            }
            dialog.Controls.Add(text);
            // Added after the fill panel, so WinForms docks it first and the text area ends above
            // it.
            dialog.Controls.Add(new FlowLayoutPanel { Name = "Buttons", Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40 });
            return dialog;
        }

        private static Button AddButton(Form dialog, string text, bool isDefault)
        {
            var button = new Button { Text = text, AutoSize = true };
            dialog.Controls["Buttons"].Controls.Add(button);
            // With several defaults, the last one added wins, which is the first default in the
            // caller's list because buttons are added in reverse.
            if (isDefault) dialog.AcceptButton = button;
            return button;
        }

        private static void OpenLink(LinkItem link)
        {
            // A link's action takes precedence over its URL; a URL that is not a well-formed
            // absolute URI is ignored, and the click then does nothing.
            if (link.LinkAction != null)
            {
                link.LinkAction();
            }
            else if (Uri.IsWellFormedUriString(link.LinkUrl, UriKind.Absolute))
            {
                Process.Start(link.LinkUrl);
            }
        }
    }
}
