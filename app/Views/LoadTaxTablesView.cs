/*
 * Screen that loads a tax table file through LoadTaxTablesController. The constructor builds the
 * layout and shows the revision date of the tables already loaded. Load first deals with any
 * active pay run, then hands this form and the typed path to the controller. The controller calls
 * back into the form's public methods to ask about overwriting and to report the outcome. The form
 * owns the controller and disposes it with itself.
 */
using System;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Controllers.Setup;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The load tax tables screen: the tables' file, chosen from the folder the controller names,
    /// and Load, which asks before a pay run in progress is deleted or loaded tables are replaced
    /// and tells the controller's outcome.
    /// </summary>
    public class LoadTaxTablesView : Form, ILoadTaxTablesView
    {
        /// <summary>
        /// Owned by this form and disposed in Dispose.
        /// </summary>
        private readonly LoadTaxTablesController _controller;
        private readonly IMessageBoxAlert _alert;
        private readonly TextBox _filePath = new TextBox { Width = 360 };
        private readonly Label _revision = new Label { AutoSize = true };

        public LoadTaxTablesView(LoadTaxTablesController controller, IMessageBoxAlert alert)
        {
            _controller = controller;
            _alert = alert;
            Text = "Load Tax Tables";
            Width = 560;
            Height = 200;
            StartPosition = FormStartPosition.CenterParent;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            panel.Controls.Add(_revision);
            var row = new FlowLayoutPanel { AutoSize = true };
            row.Controls.Add(_filePath);
            // Browse sits beside the path box, on the same row.
            AddButton(row, "Browse...", Browse);
            panel.Controls.Add(row);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // The panel lays out right to left, so Close, added first, ends up rightmost, with
            // Load to its left.
            AddButton(buttons, "Close", Close);
            AddButton(buttons, "Load", LoadTaxTables);
            Controls.Add(panel);
            Controls.Add(buttons);
            ShowRevisionDate(_controller.GetLoadedTaxTableRevisionDate());
        }

        public LoadTaxTablesController Controller => _controller;

        public string FilePath
        {
            get => _filePath.Text;
            set => _filePath.Text = value;
        }

        public void LoadTaxTables()
        {
            try
            {
                // Asked afresh on every Load, so a pay run started since the screen opened is
                // still caught.
                var activePayRunId = _controller.GetActivePayRunId();
                if (activePayRunId.HasValue)
                {
                    // Anything but Yes, including closing the box, stops the load with nothing
                    // deleted.
                    if (_alert.Show(MessageBoxAlertType.Question, _controller.GetActivePayRunWarningMessage(activePayRunId.Value), Text, MessageBoxAlertButtons.YesNo) != DialogResult.Yes)
                    {
                        return;
                    }
                    // The pay run is deleted before the load, and only after the user agrees.
                    _controller.DeleteActivePayRun(activePayRunId.Value);
                }
                // The path is passed as a function, so the controller reads the text box when it
                // needs it. This form is passed as the view that the controller calls back.
                _controller.LoadTaxTables(this, () => FilePath);
            }
            catch (Exception ex)
            {
                // Any failure, whether in the deletion or the load, is shown by its message as an
                // error, and the form stays open.
                _alert.Show(MessageBoxAlertType.Error, ex.Message, Text);
            }
        }

        public bool ShouldOverWriteExistingTaxTable(DateTime existingRevisiondate, DateTime newReivsiondate)
        {
            // True only for Yes, so dismissing the question keeps the loaded tables.
            return _alert.Show(MessageBoxAlertType.Question, string.Format(Languages.LoadTaxTables_OverwriteMsg, existingRevisiondate, newReivsiondate), Text, MessageBoxAlertButtons.YesNo) == DialogResult.Yes;
        }

        public void DisplayVersionRequirementNotMetMessage()
        {
            _alert.Show(MessageBoxAlertType.Warning, Languages.LoadTaxTables_VersionRequirementNotMetMsg, Text);
        }

        public void DisplayTaxTableFileLoadedSuccessfullyMessage(DateTime? newRevisionDate)
        {
            // The label is updated before the message box, so it already shows the new date while
            // the box is open.
            ShowRevisionDate(newRevisionDate);
            _alert.Show(MessageBoxAlertType.Information, string.Format(Languages.LoadTaxTables_LoadedMsg, newRevisionDate), Text);
        }

        private void ShowRevisionDate(DateTime? revisionDate)
        {
            // A null date is formatted as empty text by string.Format.
            _revision.Text = string.Format(Languages.LoadTaxTables_RevisionDate, revisionDate);
        }

        private void Browse()
        {
            using (var dialog = new OpenFileDialog { InitialDirectory = _controller.GetTaxTableFileDirectory() })
            {
                // The path changes only when a file is chosen with OK. Cancelling keeps what was
                // typed.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    FilePath = dialog.FileName;
                }
            }
        }

        private static void AddButton(FlowLayoutPanel panel, string text, Action action)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => action();
            panel.Controls.Add(button);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _controller.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
