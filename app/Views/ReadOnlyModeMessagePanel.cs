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
            Controls.Add(new Label { Name = "Content", Text = controller.GetContentText(), Dock = DockStyle.Top, AutoSize = true, MaximumSize = new Size(600, 0), Padding = new Padding(12) });
            Controls.Add(new Label { Name = "Title", Text = controller.GetTitleText(), Dock = DockStyle.Top, AutoSize = true, Font = new Font(Font, FontStyle.Bold), Padding = new Padding(12) });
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
