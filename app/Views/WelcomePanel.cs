/*
 * Builds the welcome screen from a WelcomeController: a list of recent company files, a heading
 * and a row of buttons. Every way out of the screen goes through ScreenPanels.Answer, which hands
 * back either a file's information or a view type for the next screen. The list is bound to an
 * array copy of the controller's recent file list, so it changes only when its data source is set
 * again.
 */
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Welcome;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The welcome screen: the recent company files, opened or taken off the list, and the other
    /// ways to a file. The dialog answers the file chosen (a file's information), or the screen
    /// that makes or finds one (a new company file, the library).
    /// </summary>
    public class WelcomePanel : Panel
    {
        public WelcomePanel(WelcomeController controller)
        {
            Dock = DockStyle.Fill;
            var files = new ListBox { Dock = DockStyle.Fill, Name = "RecentFiles", FormattingEnabled = true };
            // Each item is shown as its display name, two spaces and its file name in brackets,
            // for example "Shop  (Shop.myox)". The cast expects every item to be a
            // CompanyFileInformationDisplay.
            files.Format += (s, e) => e.Value = ((CompanyFileInformationDisplay)e.ListItem).CompanyFileDisplayName + "  (" + ((CompanyFileInformationDisplay)e.ListItem).CompanyFileName + ")";
            files.DataSource = controller.MostRecentlyUsedFileList.ToArray();
            files.DoubleClick += (s, e) => Open(files);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            ScreenPanels.AddButton(buttons, "Open", () => Open(files));
            ScreenPanels.AddButton(buttons, "Remove", () =>
            {
                if (files.SelectedItem is CompanyFileInformationDisplay file)
                {
                    controller.Remove(file);
                    // The list holds a copy, so it is bound afresh after the removal; otherwise
                    // the removed file would stay on screen.
                    files.DataSource = controller.MostRecentlyUsedFileList.ToArray();
                }
            });
            ScreenPanels.AddButton(buttons, "New Company File", () => ScreenPanels.Answer(this, UIViewType.NewCompanyFile));
            ScreenPanels.AddButton(buttons, "Open Company File...", () =>
            {
                using (var dialog = new OpenFileDialog { Filter = "Company files (*.myox)|*.myox|All files (*.*)|*.*" })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Only the path is filled in, and a cancelled dialog answers nothing.
                        ScreenPanels.Answer(this, new CompanyFileInformation { CompanyFileName = dialog.FileName });
                    }
                }
            });
            ScreenPanels.AddButton(buttons, "Library...", () => ScreenPanels.Answer(this, UIViewType.LibraryBrowser));
            // The filling list is added before the docked heading and buttons, so it is docked
            // last and takes only the room they leave.
            Controls.Add(files);
            Controls.Add(new Label { Dock = DockStyle.Top, Text = "Recent company files", AutoSize = true });
            Controls.Add(buttons);
        }

        private void Open(ListBox files)
        {
            // Nothing is answered when no item is selected or the item is not a
            // CompanyFileInformation.
            if (files.SelectedItem is CompanyFileInformation file)
            {
                ScreenPanels.Answer(this, file);
            }
        }
    }
}
