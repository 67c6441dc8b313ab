/*
 * Tests that drive the program's own screens over a fresh company file in a temporary folder made
 * by OpenCompanyFile: they open a screen through the presenter, find its controls by name or
 * button text, set values, and press buttons as a user would. Most tests then call Reopen, which
 * closes every screen and reads the file back from disk, so their last checks look only at what
 * was saved, by signing in again or by asking services and tables. The private helpers walk a
 * form's control tree. Alert objects put on the presenter keep or answer the messages the screens
 * would show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>The welcome screen, the to-do list, users, roles and passwords, worked from the program's screens.</summary>
    [Collection("Company file")]
    public class StartUsersJobsTests
    {
        /// <summary>
        /// The presenter's open form of that type, cast to GenericView; no open form gives null
        /// rather than an error, which the timer at the password test and the reminder test's last
        /// check rely on.
        /// </summary>
        private static GenericView View(OpenCompanyFile file, UIViewType viewType) => (GenericView)file.Presenter.GetOpenFormOfType(viewType);

        /// <summary>
        /// Searches every nested control, not just direct children; First throws when no control of
        /// type T has that exact name, so a renamed control fails the test here.
        /// </summary>
        private static T Find<T>(Control control, string name) where T : Control => Descendants(control).OfType<T>().First(c => c.Name == name);

        /// <summary>
        /// Each child comes before its own children, recursively; the control passed in is not part
        /// of the result.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>
        /// Matches the button's full text exactly. PerformClick raises Click only when the button
        /// can be selected, which is why the tests show the main window before pressing.
        /// </summary>
        private static void Press(Control control, string text) => Descendants(control).OfType<Button>().First(b => b.Text == text).PerformClick();

        /// <summary>
        /// Finds the item by the text the list displays; text not in the list gives index -1, and
        /// SetItemChecked then throws. It only ever checks an item, never clears one.
        /// </summary>
        private static void Tick(CheckedListBox list, string item) => list.SetItemChecked(list.Items.Cast<object>().Select(list.GetItemText).ToList().IndexOf(item), true);

        /// <summary>Signs in on the sign-in screen as the program opens it on the file; answers the message it shows.</summary>
        internal static string SignIn(OpenCompanyFile file, string user, string password)
        {
            // The entity info carries the file's path, so the sign-in screen works on the file the
            // test opened.
            file.Presenter.ShowUIView(UIViewType.Login, new EntityInfo(null, null, EditMode.None, file.Path, "Company"));
            var login = View(file, UIViewType.Login);
            // Single assumes the sign-in screen has exactly one combo box (the user) and one text
            // box (the password).
            Descendants(login).OfType<ComboBox>().Single().Text = user;
            Descendants(login).OfType<TextBox>().Single().Text = password;
            Press(login, "Sign In");
            // The result appears on the last label, either an error text or the name of a
            // LoginResult value, and callers compare it against those.
            var message = Descendants(login).OfType<Label>().Last().Text;
            // Closing here means each call opens a fresh sign-in screen rather than reusing an old
            // one.
            login.Close();
            return message;
        }

        [Fact]
        public void The_welcome_screen_opens_a_recent_file_takes_one_off_its_list_and_hands_on_a_new_file()
        {
            // The recent-files list lives at a fixed path outside the test's temporary folder, so
            // its text is saved here and restored, or the file deleted if it did not exist, in the
            // finally block.
            var kept = File.Exists(MRUManager.ListPath) ? File.ReadAllText(MRUManager.ListPath) : null;
            using (var file = new OpenCompanyFile())
            {
                try
                {
                    // Two entries are added; Old.hux is never created, so the list can hold a path
                    // with no file behind it.
                    MRUManager.GetInstance().Add(new CompanyFileInformation { CompanyFileName = file.Path, CompanyFileDisplayName = "Harbour Traders" });
                    MRUManager.GetInstance().Add(new CompanyFileInformation { CompanyFileName = Path.Combine(file.Folder, "Old.hux"), CompanyFileDisplayName = "Old Books" });
                    file.Window.Show();
                    Func<GenericView> welcome = () =>
                    {
                        file.Presenter.ShowUIView(UIViewType.Welcome, new EntityInfo(null, null, MRUManager.GetInstance(), file.Presenter.Application));
                        return View(file, UIViewType.Welcome);
                    };
                    var first = welcome();
                    var files = Find<ListBox>(first, "RecentFiles");
                    // Index 0 is the entry added last, so the assertion below also checks that the
                    // newest entry is listed first.
                    files.SelectedIndex = 0;
                    Assert.Equal("Old Books", ((CompanyFileInformation)files.SelectedItem).CompanyFileDisplayName);
                    Press(first, "Remove");
                    first.Close();

                    var again = welcome();
                    files = Find<ListBox>(again, "RecentFiles");
                    // Only entries under this test's folder are compared, so files already in the
                    // machine's own list do not affect the check; after Remove only Harbour
                    // Traders is left.
                    Assert.Equal(new[] { "Harbour Traders" }, files.Items.Cast<CompanyFileInformation>().Where(f => f.CompanyFileName.StartsWith(file.Folder)).Select(f => f.CompanyFileDisplayName));
                    files.SelectedItem = files.Items.Cast<CompanyFileInformation>().First(f => f.CompanyFileName == file.Path);
                    Press(again, "Open");
                    // Open does not open the file itself; it leaves the chosen entry in the view's
                    // Result for the caller, and New Company File leaves a view type there
                    // instead.
                    Assert.Equal(file.Path, ((CompanyFileInformation)again.Result).CompanyFileName);
                    Press(again, "New Company File");
                    Assert.Equal(UIViewType.NewCompanyFile, again.Result);
                }
                finally
                {
                    // Puts the recent-files list back as it was before the test, whether the test
                    // passed or failed.
                    if (kept == null) File.Delete(MRUManager.ListPath); else File.WriteAllText(MRUManager.ListPath, kept);
                }
            }
        }

        [Fact]
        public void A_role_with_an_entitlement_and_a_user_in_it_are_made_on_user_access_and_the_user_then_signs_in_with_it()
        {
            using (var file = new OpenCompanyFile())
            {
                // Every message the screens show is kept in order, so the last one can be checked
                // after each press.
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                file.Presenter.ShowUIView(UIViewType.UserAccess, EntityInfo.Empty);
                var access = View(file, UIViewType.UserAccess);
                Press(access, "Manage Roles");
                var roles = View(file, UIViewType.ManageRoles);
                Press(roles, "Copy Role");
                // A name of a single space is treated as blank, and saving is refused with a
                // message about the role name.
                Find<TextBox>(roles, "RoleName").Text = " ";
                Press(roles, "Save Role");
                Assert.Contains("role name", alert.Messages.Last());
                Find<TextBox>(roles, "RoleName").Text = "Card clerk";
                // The entitlement list shows one group at a time, so the Cards group must be
                // chosen before its entitlement can be ticked by its localised text.
                Find<ComboBox>(roles, "EntitlementGroup").SelectedItem = EntitlementGroup.Cards;
                Tick(Find<CheckedListBox>(roles, "Entitlements"), SystemEntitlementId.AllCardMaintenance.GetLocalisedText());
                Press(roles, "Save Role");
                roles.Close();

                Press(access, "New User");
                Find<TextBox>(access, "UserId").Text = "Clerk";
                Find<TextBox>(access, "Password").Text = "secret";
                Press(access, "Save User");
                // An active user with no role ticked is refused, and the user is not saved until a
                // role is given.
                Assert.Equal("An active user needs at least one role.", alert.Messages.Last());
                Tick(Find<CheckedListBox>(access, "Roles"), "Card clerk");
                Press(access, "Save User");
                Assert.Contains("Clerk", Find<ListBox>(access, "Users").Items.Cast<VALNEVIK.Huxley.UI.Model.Facades.Users.UAC.UIUACUser>().Select(u => u.UserName));

                // Reopen closes the file and reads it from disk, so the sign-ins below prove the
                // user, password and role were saved.
                file.Reopen();
                Assert.Equal("The user name or password is incorrect.", SignIn(file, "Clerk", "wrong"));
                Assert.Equal(LoginResult.LoginSuccessful.ToString(), SignIn(file, "Clerk", "secret"));
                // After a successful sign-in the new context's current user is Clerk, who has the
                // card entitlement through the role and lacks one the role never got.
                var user = file.Context().CurrentUser;
                Assert.Equal(HasEntitlement.Yes, user.HasEntitlement(SystemEntitlementId.AllCardMaintenance));
                Assert.Equal(HasEntitlement.No, user.HasEntitlement(SystemEntitlementId.SeeHistoryRecords));
            }
        }

        [Fact]
        public void A_role_copied_and_a_user_made_unsaved_ask_to_be_saved_as_their_screens_close_or_another_is_chosen_yes_keeping_them_no_dropping_them()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // Twelve answers, used in order only for the save question, all other messages
                // getting OK: Lager No, Kasse Yes; Ola Yes (refused, no role), Cancel, Yes; Hylle
                // Cancel, No; Disk Yes; Kasse's tick Yes; Siri Yes; Ola's Restricted tick Cancel,
                // No. The check that the queue is empty at the end proves each question was asked
                // exactly once.
                var answers = new Queue<DialogResult>(new[] { DialogResult.No, DialogResult.Yes, DialogResult.Yes, DialogResult.Cancel, DialogResult.Yes,
                    DialogResult.Cancel, DialogResult.No, DialogResult.Yes, DialogResult.Yes, DialogResult.Yes, DialogResult.Cancel, DialogResult.No });
                var alert = new PayRunTests.AnsweringAlert(m => m == "Save the changes to this record?" ? answers.Dequeue() : DialogResult.OK);
                file.Presenter.MessageBoxAlert = alert;
                var access = ScreenReachTests.FromScreensMenu(file, UIViewType.UserAccess);
                // A role copied and named is closed unsaved: No drops it, and Yes keeps the next.
                foreach (var name in new[] { "Lager", "Kasse" })
                {
                    Press(access, "Manage Roles");
                    var manage = View(file, UIViewType.ManageRoles);
                    Press(manage, "Copy Role");
                    Find<TextBox>(manage, "RoleName").Text = name;
                    manage.Close();
                    // The screen is disposed only when the close went through, which the No and
                    // Yes answers both allow.
                    Assert.True(manage.IsDisposed);
                }
                // A new user closed unsaved: Yes is refused for want of a role, Cancel stays, and once given one Yes keeps the user.
                Press(access, "New User");
                Find<TextBox>(access, "UserId").Text = "Ola";
                access.Close();
                // Yes tried to save Ola with no role, so the save was refused and the screen
                // stayed open.
                Assert.Equal("An active user needs at least one role.", alert.Messages.Last());
                Tick(Find<CheckedListBox>(access, "Roles"), "Kasse");
                access.Close();
                // Cancel keeps the screen open with Ola still unsaved; the next close answers Yes
                // and saves Ola with Kasse.
                Assert.False(access.IsDisposed);
                access.Close();
                Assert.True(access.IsDisposed);

                // Another role chosen with a copy unsaved: Cancel stays on it, No drops it from the list; Kasse's entitlement ticked, Yes keeps it.
                Action<ListBox, string> choose = (list, name) => list.SelectedItem = list.Items.Cast<object>().First(i => list.GetItemText(i) == name);
                // The previous User Access screen is disposed, so a new one is opened.
                access = ScreenReachTests.FromScreensMenu(file, UIViewType.UserAccess);
                Press(access, "Manage Roles");
                var roleScreen = View(file, UIViewType.ManageRoles);
                var roleList = Find<ListBox>(roleScreen, "Roles");
                Press(roleScreen, "Copy Role");
                Find<TextBox>(roleScreen, "RoleName").Text = "Hylle";
                choose(roleList, "Kasse");
                // Cancel leaves the selection on the unsaved copy Hylle instead of moving to
                // Kasse.
                Assert.Equal("Hylle", roleList.GetItemText(roleList.SelectedItem));
                choose(roleList, "Kasse");
                // No drops the unsaved copy from the list altogether.
                Assert.DoesNotContain("Hylle", roleList.Items.Cast<object>().Select(roleList.GetItemText));
                // A copy named Disk, then Kasse chosen: Yes keeps it, asked once.
                Press(roleScreen, "Copy Role");
                Find<TextBox>(roleScreen, "RoleName").Text = "Disk";
                choose(roleList, "Kasse");
                // Yes saved Disk, and the selection moved on to Kasse as chosen.
                Assert.Equal("Kasse", roleList.GetItemText(roleList.SelectedItem));
                Find<ComboBox>(roleScreen, "EntitlementGroup").SelectedItem = EntitlementGroup.Cards;
                Tick(Find<CheckedListBox>(roleScreen, "Entitlements"), SystemEntitlementId.AllCardMaintenance.GetLocalisedText());
                // Choosing another role with Kasse's new tick unsaved asks once; Yes saves the
                // entitlement. Closing afterwards asks nothing, as nothing is left unsaved.
                choose(roleList, "Accounting");
                roleScreen.Close();
                // Another user chosen with a new user unsaved: Yes keeps Siri; Restricted ticked on Ola: Cancel stays on Ola, No drops it.
                Press(access, "New User");
                Find<TextBox>(access, "UserId").Text = "Siri";
                Tick(Find<CheckedListBox>(access, "Roles"), "Kasse");
                var userList = Find<ListBox>(access, "Users");
                choose(userList, "Ola");
                Tick(Find<CheckedListBox>(access, "Roles"), "Restricted");
                // Moving off Ola with Restricted ticked asks; Cancel keeps Ola selected, and the
                // second choice answers No, dropping the tick.
                choose(userList, "Administrator");
                Assert.Equal("Ola", userList.GetItemText(userList.SelectedItem));
                choose(userList, "Administrator");
                access.Close();
                // Closing asks nothing here, so the queue must be used up by now.
                Assert.True(access.IsDisposed && answers.Count == 0);

                file.Reopen();
                // Roles are read straight from the reopened file's table, so only saved roles
                // count: Lager and Hylle were dropped, Disk was kept.
                var roles = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Role>();
                Assert.DoesNotContain(roles, r => r.Name == "Lager" || r.Name == "Hylle");
                Assert.Contains(roles, r => r.Name == "Disk");
                var kasse = roles.Single(r => r.Name == "Kasse").Id;
                var userService = file.Context().CreateService<IUserService>();
                // Ola has only Kasse, because the No answer dropped the Restricted tick; Siri was
                // saved with Kasse when Ola was chosen.
                Assert.Equal(new[] { kasse }, userService.GetUser("Ola").RoleIds);
                Assert.Equal(new[] { kasse }, userService.GetUser("Siri").RoleIds);
                Assert.Contains(file.Context().CreateService<IRoleService>().GetEntitlementsForRole(kasse), en => en.SystemEntitlement == SystemEntitlementId.AllCardMaintenance);
            }
        }

        [Fact]
        public void A_password_is_changed_from_the_sign_in_screen_only_with_the_current_one_and_signed_in_with_at_once()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                // The user is made directly through the user service with the password old,
                // without the user screens.
                file.Context().CreateService<IUserService>().CreateNewUser("Clerk", "old", null, null, false, true, false, new List<int>());
                file.Window.Show();
                file.Presenter.ShowUIView(UIViewType.Login, new EntityInfo(null, null, EditMode.None, file.Path, "Company"));
                var login = View(file, UIViewType.Login);
                Descendants(login).OfType<ComboBox>().Single().Text = "Clerk";
                // Pressing Change Password below does not return until the dialog closes, so this
                // timer, ticking every 20 ms in the message loop, fills and presses the dialog
                // once it is open.
                var timer = new System.Windows.Forms.Timer { Interval = 20 };
                timer.Tick += (s, e) =>
                {
                    var dialog = View(file, UIViewType.ChangePassword);
                    if (dialog == null) return;
                    // Stopping first keeps the handler from running again while the presses below
                    // are still being handled.
                    timer.Stop();
                    Find<TextBox>(dialog, "CurrentPassword").Text = "wrong";
                    Find<TextBox>(dialog, "NewPassword").Text = Find<TextBox>(dialog, "ConfirmPassword").Text = "new";
                    Press(dialog, "Change Password");
                    // A wrong current password is refused with the invalid sign-in message, and
                    // the password stays unchanged.
                    Assert.Equal(Languages.UserLogin_UsernameOrPasswordInvalid, alert.Messages.Last());
                    Find<TextBox>(dialog, "CurrentPassword").Text = "old";
                    Press(dialog, "Change Password");
                    dialog.Close();
                };
                timer.Start();
                Press(login, "Change Password");
                // The success message is the last one kept once the dialog has closed and the
                // press returns.
                Assert.Equal(Languages.UserLogin_PasswordChangeSuccess, alert.Messages.Last());
                Descendants(login).OfType<TextBox>().Single().Text = "old";
                Press(login, "Sign In");
                // The change works at once on the same sign-in screen: the old password now fails
                // and the new one succeeds.
                Assert.Equal("The user name or password is incorrect.", Descendants(login).OfType<Label>().Last().Text);
                Descendants(login).OfType<TextBox>().Single().Text = "new";
                Press(login, "Sign In");
                Assert.Equal(LoginResult.LoginSuccessful.ToString(), Descendants(login).OfType<Label>().Last().Text);
                login.Close();

                // After reopening, the new password still works and the old one still fails, so
                // the change was saved to the file.
                file.Reopen();
                Assert.Equal("The user name or password is incorrect.", SignIn(file, "Clerk", "old"));
                Assert.Equal(LoginResult.LoginSuccessful.ToString(), SignIn(file, "Clerk", "new"));
            }
        }

        [Fact]
        public void The_to_do_list_opened_from_the_command_centre_shows_its_lists_as_tabs()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // An invoice due five days ago gives the receivables list one open sale to show.
                database.Table<Card>().Add(new Card { Id = 7, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 7, InvoiceNumber = "00000001", DueDate = DateTime.Today.AddDays(-5), TotalAmount = 100 });
                database.Save();
                // Reopening makes the screens read the sale from disk, not from what was just
                // added in memory.
                file.Reopen();
                file.Window.Show();
                file.Presenter.ShowUIView(UIViewType.CommandCentre, EntityInfo.Empty);
                var centre = Descendants(View(file, UIViewType.CommandCentre)).OfType<TabControl>().Single();
                // The To Do List button is searched only inside the Sales tab page once that tab
                // is selected.
                centre.SelectedTab = centre.TabPages.Cast<TabPage>().Single(p => p.Text == "Sales");
                Press(centre.SelectedTab, "To Do List");
                var toDo = View(file, UIViewType.ToDoList);
                var tabs = Find<TabControl>(toDo, "Tabs");
                // Each tab page holds the list screen as its first control; the first tab selected
                // is the receivables list.
                var receivables = (GenericView)tabs.SelectedTab.Controls[0];
                Assert.Equal(UIViewType.AccountsReceivableList, receivables.ViewType);
                var rows = (IList)receivables.Controls.OfType<DataGridView>().Single().DataSource;
                Assert.Equal("00000001", rows.Cast<VALNEVIK.Huxley.UI.Model.Facades.ToDoList.UIOpenSaleItem>().Single().InvoiceNumber);
                // The last tab holds the expiring-discounts list.
                tabs.SelectedIndex = tabs.TabPages.Count - 1;
                Assert.Equal(UIViewType.ExpiringDiscountsList, ((GenericView)tabs.SelectedTab.Controls[0]).ViewType);
            }
        }

        [Fact]
        public void An_administrator_who_asks_not_to_be_reminded_to_give_roles_is_not_reminded_after_signing_in_again()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SetupUsersImportTests.RecordingAlert();
                // Clerk is made with an empty role list, so there is a user still lacking a role.
                file.Context().CreateService<IUserService>().CreateNewUser("Clerk", "secret", null, null, false, true, false, new List<int>());
                file.Window.Show();
                // The new file's Administrator signs in with an empty password.
                SignIn(file, "Administrator", "");
                file.Presenter.ShowUIView(UIViewType.RemindAssignUserRoles, EntityInfo.Empty);
                var remind = View(file, UIViewType.RemindAssignUserRoles);
                Press(remind, "User Access");
                Assert.NotNull(View(file, UIViewType.UserAccess));
                Find<CheckBox>(remind, "prompt").Checked = false;
                // Unticking the box and pressing this button saves the choice not to be reminded.
                Press(remind, "Set Prompt Assign User Roles");

                // Reopen closes every screen, the User Access screen opened above included, so a
                // User Access screen found after the call below could only have come from the
                // reminder.
                file.Reopen();
                Assert.Equal(LoginResult.LoginSuccessful.ToString(), SignIn(file, "Administrator", ""));
                file.Window.Controller.ShowRemindAssignUserRoles();
                Assert.Null(View(file, UIViewType.UserAccess));
            }
        }

        [Fact]
        public void Business_insights_give_the_cash_position_top_customers_and_income_and_expenses_of_the_posted_transactions()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Only account 1 is a bank account; the sales and the bill are posted through the
                // default debtors and creditors accounts, not the bank.
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
                database.Table<Account>().Add(new Account { Id = 3, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
                database.Table<Account>().Add(new Account { Id = 4, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
                database.Table<Account>().Add(new Account { Id = 5, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = 2 });
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = 3 });
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C2", Name = "Hill Bakery" });
                database.Table<Card>().Add(new Card { Id = 3, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
                database.Save();
                var session = file.Context();
                // Two sales to revenue account 4: 100 for Harbour Cafe and 300 for Hill Bakery.
                foreach (var (card, amount) in new[] { (1, 100m), (2, 300m) })
                {
                    var sale = (SaleEvent)session.CreateService<VALNEVIK.Huxley.API.Services.Accounting.ISaleEventService>().GetNewItem();
                    sale.CardId = card;
                    sale.DateOccurred = DateTime.Today;
                    sale.Lines.Add(new SaleLine { Description = "Catering", Amount = amount, AccountId = 4 });
                    session.CreateService<VALNEVIK.Huxley.API.Services.Accounting.ISaleEventService>().InsertItem(sale, out _);
                }
                var bill = (PurchaseEvent)session.CreateService<VALNEVIK.Huxley.API.Services.Accounting.IIntPurchaseEventService>().GetNewItem();
                bill.CardId = 3;
                bill.DateOccurred = DateTime.Today;
                bill.Lines.Add(new PurchaseLine { Description = "Rent", Amount = 80m, AccountId = 5 });
                session.CreateService<VALNEVIK.Huxley.API.Services.Accounting.IIntPurchaseEventService>().InsertItem(bill, out _);
                // The only movement on the bank account: 50 paid out to the rent expense account.
                session.CreateService<VALNEVIK.Huxley.API.Services.Accounting.IIntCashPaymentEventService>().InsertItem(new CashPayment { AccountId = 1, PaidAmount = 50m, DateOccurred = DateTime.Today, Memo = "Rent", Lines = { new CashPaymentLine { AccountId = 5, Amount = 50m } } });
                file.Reopen();
                file.Window.Show();

                // Opens the screen, reads its DataList through reflection and, while the list is
                // empty, pumps the message loop for up to about 3 seconds (300 times 10 ms) so
                // work done in the background can post its rows back; an empty result makes the
                // Single below fail.
                Func<UIViewType, IList> rows = viewType =>
                {
                    file.Presenter.ShowUIView(viewType, EntityInfo.Empty);
                    var controller = View(file, viewType).Controller;
                    var list = (IList)controller.GetType().GetProperty("DataList").GetValue(controller);
                    for (var i = 0; i < 300 && list.Count == 0; i++) { Application.DoEvents(); Thread.Sleep(10); }
                    return list;
                };
                var cash = rows(UIViewType.BusinessInsights).Cast<VALNEVIK.Huxley.UI.Model.Facades.Accounts.UIBusinessInsightsCashPositionSummary>().Single();
                // The bank account saw only the 50 paid out, so the cash position is -50.
                Assert.Equal(-50m, cash.Balance);
                var top = rows(UIViewType.BusinessInsightsTopCustomers).Cast<VALNEVIK.Huxley.UI.Model.Facades.Accounts.UIBusinessInsightsTopCustomersSummary>().ToList();
                // Customers come in order of sales, largest first: Hill Bakery 300, then Harbour
                // Cafe 100.
                Assert.Equal(new[] { "Hill Bakery", "Harbour Cafe" }, top.Select(c => c.CardName));
                Assert.Equal(new[] { 300m, 100m }, top.Select(c => c.Amount));
                // Called only to open the screen and wait for its list; the totals are read from
                // the controller's Income and Expenses.
                rows(UIViewType.BusinessInsightsIncomeExpenses);
                var incomeExpenses = (VALNEVIK.Huxley.UI.Controllers.Accounts.BusinessInsightsIncomeExpensesController)View(file, UIViewType.BusinessInsightsIncomeExpenses).Controller;
                // Income is both sales, 100 + 300 = 400; expenses are the bill and the cash
                // payment, 80 + 50 = 130.
                Assert.Equal(400m, incomeExpenses.Income.Sum(m => m.Amount));
                Assert.Equal(130m, incomeExpenses.Expenses.Sum(m => m.Amount));
            }
        }

        [Fact]
        public void The_cash_flow_worksheet_adds_money_in_to_the_cash_available_and_takes_money_out_from_it()
        {
            using (var file = new OpenCompanyFile())
            {
                // No bank account is added here, so cash available starts from 0.
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
                database.Table<Account>().Add(new Account { Id = 3, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
                database.Table<Account>().Add(new Account { Id = 4, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
                database.Table<Account>().Add(new Account { Id = 5, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = 2 });
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = 3 });
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<Card>().Add(new Card { Id = 3, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
                database.Save();
                var session = file.Context();
                // A sale of 100 and a bill of 30 are both dated 60 days ago.
                var sale = (SaleEvent)session.CreateService<VALNEVIK.Huxley.API.Services.Accounting.ISaleEventService>().GetNewItem();
                sale.CardId = 1;
                sale.DateOccurred = DateTime.Today.AddDays(-60);
                sale.Lines.Add(new SaleLine { Description = "Catering", Amount = 100m, AccountId = 4 });
                session.CreateService<VALNEVIK.Huxley.API.Services.Accounting.ISaleEventService>().InsertItem(sale, out _);
                var bill = (PurchaseEvent)session.CreateService<VALNEVIK.Huxley.API.Services.Accounting.IIntPurchaseEventService>().GetNewItem();
                bill.CardId = 3;
                bill.DateOccurred = DateTime.Today.AddDays(-60);
                bill.Lines.Add(new PurchaseLine { Description = "Rent", Amount = 30m, AccountId = 5 });
                session.CreateService<VALNEVIK.Huxley.API.Services.Accounting.IIntPurchaseEventService>().InsertItem(bill, out _);
                file.Reopen();
                file.Window.Show();

                file.Presenter.ShowUIView(UIViewType.BusinessInsightsCashFlowWorksheet, EntityInfo.Empty);
                var worksheet = (VALNEVIK.Huxley.UI.Controllers.BusinessInsights.BusinessInsightsCashFlowWorksheetController)View(file, UIViewType.BusinessInsightsCashFlowWorksheet).Controller;
                // Rows run 0 to start, 0 + 100 = 100 after the sale's money in, then 100 - 30 = 70
                // after the bill's money out.
                Assert.Equal(new decimal?[] { 0m, 100m, 70m }, worksheet.CashNeedsView.Select(r => r.CashAvailable));
            }
        }
    }
}
