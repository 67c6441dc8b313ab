using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Users.UAC;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The panels of the screens that show their controller's job in a panel of their own (the
    /// welcome screen, the to-do list, users, roles, passwords, the read-only summary), and the screens that show what
    /// their controller offers as plain fields; such a screen's actions are its panel's buttons.
    /// </summary>
    public static class ScreenPanels
    {
        private static readonly Dictionary<Type, Func<IController, IMessageBoxAlert, Control>> Panels = new Dictionary<Type, Func<IController, IMessageBoxAlert, Control>>
        {
            { typeof(UI.Controllers.Welcome.WelcomeController), (c, alert) => new WelcomePanel((UI.Controllers.Welcome.WelcomeController)c) },
            { typeof(UI.Controllers.ToDoList.ToDoListController), (c, alert) => new ToDoListPanel((UI.Controllers.ToDoList.ToDoListController)c, alert) },
            { typeof(UACUserSelectionController), (c, alert) => new UserAccessPanel((UACUserSelectionController)c, alert) },
            { typeof(UACUserDetailsController), (c, alert) => new UserDetailsPanel((UACUserDetailsController)c, alert, null) },
            { typeof(ManageRolesController), (c, alert) => new RolesPanel((ManageRolesController)c, alert) },
            { typeof(ManageRoleDetailsController), (c, alert) => new RoleDetailsPanel((ManageRoleDetailsController)c, alert, null) },
            { typeof(UI.Controllers.Users.ChangePasswordController), (c, alert) => new ChangePasswordPanel((UI.Controllers.Users.ChangePasswordController)c) },
            { typeof(UI.Controllers.ActivationAndConfirmation.CompanyFileReadOnlyModeMessageController), (c, alert) => new ReadOnlyModeMessagePanel((UI.Controllers.ActivationAndConfirmation.CompanyFileReadOnlyModeMessageController)c) },
        };

        /// <summary>The screens that show what their controller offers as plain fields.</summary>
        private static readonly Type[] InfoScreens =
        {
            typeof(UI.Controllers.EasySetupAssistants.EasySetupAssistantsCentreController), typeof(UI.Controllers.Users.OfflinePasswordController), typeof(UI.Controllers.Users.RemindAssignUserRolesController),
            typeof(UI.Controllers.LockScreen.LockScreenController), typeof(UI.Controllers.InTray.InTrayEmailInController), typeof(UI.Controllers.BusinessInsights.BusinessInsightsCustomiseController),
            typeof(UI.Controllers.Collaboration.CloudRegistrationController), typeof(UI.Controllers.Help.AboutPremierController), typeof(UI.Controllers.DatabaseSelection.DatabaseSelectionController),
        };

        /// <summary>Methods a screen's view calls for itself (those whose names begin so; the tax information's changed tax applied as it closes), or its save calls (the payroll settings'), offered by no button; a migration's steps are led by its Migrate.</summary>
        private static readonly string[] ViewsOwnMethods = { "OnViewClosing", "ViewClosing", "InvokeUIRefresh", "SaveUserRecord", "DeleteUserRecord", "StopTimerIfNecessary", "RedirectToResetPasswordSite", "CancelPendingLogin",
            "UpdateDataRecordWithParameters", "CheckFeatureSwitches", "ResetDataObject", "RefreshContainer", "HandleSecureInvoicingMessageBox", "InitPurgeTransaction", "DoPreMigrateSteps", "SendFairWorkInfoSetting", "InsertPayrollSettingsAndSystemPayrollCategories",
            "ResetEventId", "RefreshAccountBalance", "RetreiveSelectedRowsFromCompanyPropertyService", "ShowT2pOnboardingMessageBox", "ShowSecureInvoicingMessageBox",
            "ApplyNewTaxRates", "ProcessNewTaxRates" };

        /// <summary>
        /// Steps a screen's code takes for itself (as it opens, when a field changes, on save), by the words their names begin or end with: its resets,
        /// refreshes, reloads, defaults, trackings, handlers and notices, a field changed, the to-do list's or a save's own steps (the payroll assistant's linked accounts, the accountant's period kept for the session), an import's statement cleared for another file; the user's own
        /// Reset, Reset To Defaults, Refresh Batch Status and Refresh Backup Entries stay buttons.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex OwnSteps = new System.Text.RegularExpressions.Regex("^(Reset(?!ToDefaults$|$)|Refresh(?!BatchStatus$|BackupEntries$)|Reload|Reinject|Initiali[sz]e|(Un)?[Ss]ubscribe|Notify|Track|Handle|Display|Show|TryShow|Redirect|Paint|LoadTemplate"
            + "|Set(Default|Last|First|New|Filter|Form|Selected|Statement|Warn|Payment|Card|Attachment|Print)|Update(Checked|Journal|Memo|New|Pay|Selected|Statement)|(Save|Restore)CheckStates|Save(Last|Selected|LinkAccount|SessionSetting)|AddLines|RemoveLines|RemoveZero"
            + "|CancelLoad|CleanUp|Clear(Document|NewFeed|Count)|CompleteNew|DataListClear|Fetch|GetNewItem|GetSingleTouch|GetAccountIdentifier$|MarkPaymentSchedule|OpenUnable|Reactivate|StoreUIData|SyncPayment|Checking$|ConstructEvent$|FilterLiability"
            + "|AutoApplyPaymentToDefault|CalculateGainOrLoss|SecondarySave|BuildEmployeePaymentTemplateSummaries)|(Changed|Invoked|Updated)$");

        /// <summary>The panel of the controller's screen; null for a screen without one.</summary>
        public static Control For(IController controller, IMessageBoxAlert alert)
        {
            return Panels.TryGetValue(controller.GetType(), out var create) ? create(controller, alert) : InfoScreens.Contains(controller.GetType()) ? new InfoPanel(controller, alert)
                : PrintTabsPanel.Tabs.ContainsKey(controller.GetType()) ? new PrintTabsPanel(controller, alert) : null;
        }

        /// <summary>A method no button offers: the screen's panel offers its actions, or the view calls it for itself.</summary>
        public static bool IsNoButton(IController controller, MethodInfo method)
        {
            return Panels.ContainsKey(controller.GetType()) || PrintTabsPanel.Tabs.ContainsKey(controller.GetType()) || ViewsOwnMethods.Any(method.Name.StartsWith) || OwnSteps.IsMatch(method.Name);
        }

        /// <summary>Answers the dialog the panel is on.</summary>
        public static void Answer(Control panel, object result)
        {
            if (panel.FindForm() is GenericView view)
            {
                view.Result = result;
                view.ConfirmOnClose = false;
                view.DialogResult = DialogResult.OK;
            }
        }

        public static Button AddButton(Control buttons, string text, Action action)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => action();
            buttons.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Whether a panel may leave the user or role it shows for another: with changes unsaved it asks as its screen does closing,
        /// Yes saving them (not leaving if refused), No dropping them, Cancel staying.
        /// </summary>
        public static bool Leaves(IKeepsChanges panel, IMessageBoxAlert alert, string title)
        {
            if (!panel.IsChanged)
            {
                return true;
            }
            var answer = alert.Show(MessageBoxAlertType.Question, "Save the changes to this record?", title, MessageBoxAlertButtons.YesNoCancel);
            var leaves = answer == DialogResult.No;
            if (answer == DialogResult.Yes)
            {
                Perform(alert, title, () => leaves = panel.SaveChanges());
            }
            else if (leaves)
            {
                panel.DropChanges();
            }
            return leaves;
        }

        /// <summary>Runs an action of the panel; what the file refuses is told to the user.</summary>
        public static void Perform(IMessageBoxAlert alert, string title, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                var error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                alert.Show(MessageBoxAlertType.Error, error.Message, title);
            }
        }
    }
}
