using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox
{
    /// <summary>A modal dialog of paragraphs with buttons of the caller's own text.</summary>
    public static class XMessageBox
    {
        public static DialogResult ShowDialog(string title, List<BodyItem> body, List<ModalDialogButton> buttons, MessageBoxImage icon = MessageBoxImage.None)
        {
            using (var dialog = new Form { Text = title, Width = 440, Height = 220, StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false })
            {
                var text = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(12), FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
                foreach (var item in body)
                {
                    text.Controls.Add(new Label { Text = item.Paragraph, AutoSize = true, MaximumSize = new Size(390, 0) });
                    foreach (var link in item.Links ?? new List<LinkItem>())
                    {
                        var linkLabel = new LinkLabel { Text = link.LinkText, AutoSize = true };
                        linkLabel.LinkClicked += (s, e) => (link.LinkAction ?? (() => new BrowserUtility().LaunchWebBrowser(link.LinkUrl)))();
                        text.Controls.Add(linkLabel);
                    }
                }
                if (icon != MessageBoxImage.None)
                {
                    dialog.Icon = icon == MessageBoxImage.Information ? SystemIcons.Information : icon == MessageBoxImage.Question ? SystemIcons.Question : SystemIcons.Warning;
                }
                var buttonRow = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40 };
                foreach (var b in buttons.AsEnumerable().Reverse())
                {
                    var button = new Button { Text = b.Text, DialogResult = b.DialogResult };
                    buttonRow.Controls.Add(button);
                    if (b.IsDefaultButton) dialog.AcceptButton = button;
                    if (b.IsCancelButton) dialog.CancelButton = button;
                }
                dialog.Controls.Add(text);
                dialog.Controls.Add(buttonRow);
                return dialog.ShowDialog();
            }
        }
    }
}
