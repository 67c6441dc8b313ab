using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox
{
    /// <summary>A modal dialog of paragraphs with buttons of the caller's own text.</summary>
    public static class XMessageBox
    {
        public static DialogResult ShowDialog(string title, List<BodyItem> body, List<ModalDialogButton> buttons)
        {
            return ShowDialog(title, body, buttons, MessageBoxImage.None);
        }

        public static DialogResult ShowDialog(string title, List<BodyItem> body, List<ModalDialogButton> buttons, MessageBoxImage icon)
        {
            using (var dialog = new Form { Text = title, Width = 440, Height = 220, StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false })
            {
                var text = new Label { Dock = DockStyle.Fill, Padding = new Padding(12), Text = string.Join("\n\n", body.Select(b => b.Paragraph)) };
                dialog.Controls.Add(text);
                var buttonRow = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40 };
                foreach (var b in buttons.AsEnumerable().Reverse())
                {
                    var button = new Button { Text = b.Text, DialogResult = b.DialogResult };
                    buttonRow.Controls.Add(button);
                    if (b.IsDefaultButton) dialog.AcceptButton = button;
                    if (b.IsCancelButton) dialog.CancelButton = button;
                }
                foreach (var link in body.Where(b => b.Links != null).SelectMany(b => b.Links).Reverse())
                {
                    var linkLabel = new LinkLabel { Dock = DockStyle.Bottom, Padding = new Padding(12, 0, 12, 0), Text = link.LinkText };
                    var action = link.LinkAction;
                    linkLabel.LinkClicked += (sender, e) => action?.Invoke();
                    dialog.Controls.Add(linkLabel);
                }
                if (icon != MessageBoxImage.None)
                {
                    dialog.Controls.Add(new PictureBox { Dock = DockStyle.Left, Width = 48, SizeMode = PictureBoxSizeMode.CenterImage, Image = (icon == MessageBoxImage.Warning || icon == MessageBoxImage.QestionWarning ? System.Drawing.SystemIcons.Warning : icon == MessageBoxImage.Question ? System.Drawing.SystemIcons.Question : System.Drawing.SystemIcons.Information).ToBitmap() });
                }
                dialog.Controls.Add(buttonRow);
                return dialog.ShowDialog();
            }
        }
    }
}
