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
            using (var dialog = new Form { Text = title, Width = 440, Height = 220, StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false })
            {
                var text = new Label { Dock = DockStyle.Fill, Padding = new Padding(12), Text = string.Join("\n\n", body.Select(b => b.Paragraph)) };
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
