using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.InTray;
using VALNEVIK.Huxley.UI.Controllers.Migrator;
using VALNEVIK.Huxley.UI.Model.Facades.Migrator;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// What the start, users and data screens' own views did: open a dialog on their own session to change what it keeps there, show and
    /// keep settings the controller reads and keeps by its own pair of methods, show a record's rows of a plain class as its lines, add the
    /// files chosen to the in tray, and lead a migration.
    /// </summary>
    public partial class GenericView
    {
        /// <summary>Screens that open a dialog on their own session, to change what the session keeps (the set item prices' pricing shortcut settings).</summary>
        private static readonly Dictionary<Type, UIViewType> SessionDialogs = new Dictionary<Type, UIViewType>
        {
            { typeof(UI.Controllers.InventoryItems.SetItemPricesListController), UIViewType.SetItemPricesShortcut },
        };

        /// <summary>Screens whose settings their controller reads and keeps by its own pair of methods: shown in the property grid, kept by Record.</summary>
        private static readonly Dictionary<Type, (string Read, string Keep)> OwnSettings = new Dictionary<Type, (string, string)>
        {
            { typeof(UI.Controllers.InventoryItems.SetItemPricesShortcutController), ("RetriveParameterSetting", "SaveParameterSetting") },
        };

        /// <summary>Records whose lines are rows of a plain class, shown under their fields as lines (sales numbering's next numbers).</summary>
        private static readonly Dictionary<Type, string> PlainLines = new Dictionary<Type, string>
        {
            { typeof(UI.Model.Facades.Setup.UISalesNumbering), nameof(UI.Model.Facades.Setup.UISalesNumbering.Sequences) },
        };

        /// <summary>The in tray's dialogs that list the bills or payments to link the document they are opened on to: Link links it to the row chosen (LinkDocument) and closes.</summary>
        private static readonly UIViewType[] DocumentLinks = { UIViewType.InTrayLinkToExisting, UIViewType.InTrayLinkToExistingSpendMoney };

        /// <summary>The settings the controller reads by its own method; null for a screen without such settings.</summary>
        private static object OwnSetting(IController controller)
        {
            return OwnSettings.TryGetValue(controller.GetType(), out var methods) ? controller.GetType().GetMethod(methods.Read).Invoke(controller, null) : null;
        }

        private void AddStartUsersDataActions(FlowLayoutPanel buttons)
        {
            var type = Controller.GetType();
            if (SessionDialogs.TryGetValue(type, out var dialog))
            {
                AddButton(buttons, SplitWords(dialog.ToString()), () => Perform(() => Controller.Context.Presenter.ShowUIViewDialog(dialog, EntityInfo.Empty, Controller.Context)));
            }
            if (OwnSettings.TryGetValue(type, out var methods) && !IsReadOnly)
            {
                AddButton(buttons, "Record", () => Perform(() => { type.GetMethod(methods.Keep).Invoke(Controller, new[] { _propertyGrid.SelectedObject }); Answer(_propertyGrid.SelectedObject); Close(); }));
            }
            if (Controller is InTrayController)
            {
                // The open in tray lists anew what is left unlinked whenever a screen tells of a document taken, linked or given back.
                Action<InTrayNotificationType, UI.Model.Facades.InTray.InTrayNotification> relist = (type, details) => Perform(Relist);
                UI.Model.Facades.Common.UIContext.InTrayNotificationFired += relist;
                Disposed += (sender, e) => UI.Model.Facades.Common.UIContext.InTrayNotificationFired -= relist;
            }
            if (Controller is InTrayController && !IsReadOnly)
            {
                AddButton(buttons, "Add Documents", () => AskFiles("Documents (*.pdf;*.jpg;*.jpeg;*.png;*.tif;*.tiff)|*.pdf;*.jpg;*.jpeg;*.png;*.tif;*.tiff|All files (*.*)|*.*", true, AddInTrayDocuments));
            }
            if (DocumentLinks.Contains(ViewType) && !IsReadOnly)
            {
                AddButton(buttons, "Link", () => Perform(() =>
                {
                    if (SelectedItem is IUIObject row && (bool)Controller.GetType().GetMethod("LinkDocument").Invoke(Controller, new[] { row.BusinessObject }))
                    {
                        // Told as the bill's link tells it (the spend money's tells none), so the in tray drops the document.
                        UI.Model.Facades.Common.UIContext.FireInTrayNotification(InTrayNotificationType.InTrayUpdateDocumentStatus);
                        Answer(row);
                        Close();
                    }
                }));
            }
            if (Controller is MigrateMyoFileController && DataRecord != null)
            {
                AddButton(buttons, "Migrate", () => AskFiles("Older company files (*.myo;*.dat)|*.myo;*.dat|All files (*.*)|*.*", false, files => Migrate(files[0])));
            }
        }

        private void AskFiles(string filter, bool many, Action<string[]> chosen)
        {
            using (var dialog = new OpenFileDialog { Filter = filter, Multiselect = many })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    chosen(dialog.FileNames);
                }
            }
        }

        /// <summary>Each file chosen is added to the in tray with its content; a document's state shows a plain picture, as the tray's own pictures are not had here.</summary>
        public void AddInTrayDocuments(params string[] fileNames)
        {
            var inTray = (InTrayController)Controller;
            foreach (NewDocumentState state in Enum.GetValues(typeof(NewDocumentState)))
            {
                if (!inTray.DocumentStateImages.ContainsKey(state))
                {
                    inTray.DocumentStateImages[state] = new Bitmap(16, 16);
                }
            }
            foreach (var fileName in fileNames)
            {
                Perform(() => inTray.AddNewDocument(fileName, inTray.GetSourceFileContent(fileName)));
            }
        }

        /// <summary>
        /// Migrates the older company file chosen through the controller's steps: the upgrader reads its edition and features, which
        /// may stop the upgrade; an upgrade online is checked and uploaded, an upgrade on this computer works on a copy and puts the
        /// upgraded file in its folder. What the upgrader or the online service refuses is told to the user.
        /// </summary>
        public void Migrate(string fileName)
        {
            var migrate = (MigrateMyoFileController)Controller;
            var settings = (UIMigrateMyoFileSettings)DataRecord;
            settings.SourceMyoFilePath = fileName;
            RefreshData();
            Perform(() =>
            {
                migrate.GetMyoFileProductCode(fileName, out var highLevelFeatures, out _);
                if (!migrate.IsFileAllowedToUpgrade(migrate.IsMultiCurrencyProduct(), highLevelFeatures, settings.AccessLocallySelected,
                    () => _alert.Show(MessageBoxAlertType.Question, "The file uses more than one currency. Upgrade it online?", Text, MessageBoxAlertButtons.YesNo) == DialogResult.Yes,
                    () => _alert.Show(MessageBoxAlertType.Error, "A file that uses more than one currency can only be upgraded online.", Text),
                    () => _alert.Show(MessageBoxAlertType.Error, "The file uses features this edition does not have.", Text)))
                {
                    return;
                }
                if (!settings.AccessLocallySelected)
                {
                    if (migrate.ValidateMigrationDetails())
                    {
                        System.Threading.Tasks.Task.Run(() => migrate.UploadFileToCloudAsync()).GetAwaiter().GetResult();
                    }
                    return;
                }
                // Between these steps the upgrader's engine, outside this program, writes the upgraded copy that the last step puts in place.
                migrate.DoPreMigrateSteps();
                migrate.DoPostMigrateSteps();
            });
        }
    }
}
