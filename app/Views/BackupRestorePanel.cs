using System;
using System.IO;
using System.Windows.Forms;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.BackupRestore;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The backup screen's folder and Back Up, or the restore screen's backup file, the company file to
    /// restore it as, and Restore: each runs its controller's action (a zip of the open file named for it,
    /// or the backup's file written where asked) with the parameters the action reads. The online backup
    /// screen takes a backup's name; the online restore screen lists the backups kept online to restore one.
    /// </summary>
    public class BackupRestorePanel : FlowLayoutPanel
    {
        private readonly Action<Action> _perform;
        private readonly IMessageBoxAlert _alert;

        public BackupRestorePanel(IReportProgressController controller, Action<Action> perform, IMessageBoxAlert alert)
        {
            _perform = perform;
            _alert = alert;
            Dock = DockStyle.Top;
            AutoSize = true;
            if (controller is BackupController backup)
            {
                var folder = AddField("Back up to folder", backup.GetLastBackupDirectory(true));
                AddButton("Back Up", () => Backup(backup, folder.Text));
            }
            else if (controller is UI.Controllers.OnlineBackupRestore.OnlineBackupController onlineBackup)
            {
                var name = AddField("Backup name", string.Empty);
                AddButton("Back Up", () => onlineBackup.ProcessOnlineBackupRequest(name.Text));
            }
            else if (controller is UI.Controllers.OnlineBackupRestore.OnlineRestoreController onlineRestore)
            {
                // The backups kept online are listed as the screen opens; Restore restores the one chosen.
                onlineRestore.RefreshBackupEntries();
                var backups = new ListBox { Name = "Backups", Width = 400, Height = 120, DataSource = onlineRestore.OnlineBackupList, DisplayMember = "BackupName" };
                Controls.Add(backups);
                AddButton("Restore", () => { if (backups.SelectedItem is UI.Model.Facades.OnlineBackupRestore.UIOnlineBackupEntry entry) onlineRestore.RestoreBackupEntry(entry); });
            }
            else if (controller is RestoreController restore)
            {
                var backupFile = AddField("Backup file", string.Empty);
                var target = AddField("Restore as company file", string.Empty);
                AddButton("Restore", () => Restore(restore, backupFile.Text, target.Text));
            }
        }

        private TextBox AddField(string caption, string text)
        {
            Controls.Add(new Label { Text = caption, AutoSize = true });
            var field = new TextBox { Name = caption, Text = text, Width = 400 };
            Controls.Add(field);
            return field;
        }

        private void AddButton(string text, Action action)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => _perform(action);
            Controls.Add(button);
        }

        private static EntityInfo Action(string path, string name, object request)
        {
            return new EntityInfo(null, null, EditMode.None, null, null, null, null, null, path, name, request);
        }

        private void Backup(BackupController backup, string folder)
        {
            var name = ((CompanyFileDatabase)backup.Context.Presenter.ActiveCompanyFile).FileName;
            var zip = Path.Combine(folder, backup.PreFixBackupFileName() + " " + name + " " + DateTime.Now.ToString("yyyy-MM-dd HHmmss") + ".zip");
            Directory.CreateDirectory(folder);
            backup.PerformAction(Action(zip, name, Guid.NewGuid()), null);
            backup.SaveLastBackupInformation(folder);
            _alert.Show(MessageBoxAlertType.Information, "Backed up to " + zip);
        }

        private void Restore(RestoreController restore, string backupFile, string target)
        {
            if (!restore.IsSupportedFile(backupFile))
            {
                _alert.Show(MessageBoxAlertType.Warning, backupFile + " is no backup that can be restored.");
                return;
            }
            restore.RestoreDataModel.RestoreInfo.TargetFilePath = target;
            restore.PerformAction(Action(backupFile, "Local", restore.RestoreDataModel.RestoreInfo), null);
            _alert.Show(MessageBoxAlertType.Information, "Restored as " + target);
        }
    }
}
