using System.Drawing;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Controllers.ActivationAndConfirmation;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The read-only summary of a company file (the licensing summary shown on opening a file kept
    /// read-only): the controller's caption, title and the text asking to activate or confirm the file.
    /// </summary>
    public class ReadOnlyModeMessagePanel : Panel
    {
        public ReadOnlyModeMessagePanel(CompanyFileReadOnlyModeMessageController controller)
        {
            Dock = DockStyle.Fill;
            var text = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(12) };
            text.Controls.Add(new Label { Name = "Title", Text = controller.GetTitleText(), AutoSize = true, Font = new Font(Font, FontStyle.Bold), Margin = new Padding(0, 0, 0, 12) });
            text.Controls.Add(new Label { Name = "Content", Text = controller.GetContentText(), AutoSize = true, MaximumSize = new Size(540, 0) });
            Controls.Add(text);
            ParentChanged += (s, e) =>
            {
                if (FindForm() is Form form)
                {
                    form.Text = controller.GetFormCaption();
                }
            };
        }
    }
}
