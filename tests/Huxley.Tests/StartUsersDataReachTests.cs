/*
 * Reaches features from the main window as a user would: role restrictions on Command Centre
 * buttons and the Screens menu, the overdue tiles, a cancelled upload, the In Tray, migration, the
 * lock screen, button captions and a pricing shortcut. Each test opens a company file, puts an
 * alert on the presenter and usually shows the window. RecordingAlert is used where messages are
 * asserted; FailingAlert or AnsweringAlert are used where none are expected or one must be
 * answered. Data is usually written straight to the database and saved, then read back after
 * Reopen through screens reached with the ScreenReachTests and ViewJoinTests helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.Migrator;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>Role restrictions, uploads, the in tray, migration, the lock screen and the Command Centre's tiles, reached from the program's start.</summary>
    [Collection("Company file")]
    public class StartUsersDataReachTests
    {
        /// <summary>
        /// Same pre-order recursive walk as in StartSetupJobsTests, made internal so other test
        /// classes can call it.
        /// </summary>
        internal static IEnumerable<Control> Descendants(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        [Fact]
        public void A_user_whose_one_role_is_restricted_is_refused_the_sales_purchases_and_payroll_areas_and_the_setup_screens()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var users = file.Context().CreateService<IUserService>();
                // Single asserts that exactly one role has the Restricted system id. The new clerk
                // gets only that role.
                var restricted = database.Table<Role>().Single(r => r.SystemRoleId == SystemRoleId.Restricted).Id;
                users.CreateNewUser("Clerk", "secret", null, null, false, true, false, new List<int> { restricted });
                file.Window.Show();
                Assert.Equal(LoginResult.LoginSuccessful.ToString(), StartUsersJobsTests.SignIn(file, "Clerk", "secret"));
                file.Window.ShowCommandCentre();
                // Only buttons whose grandparent is a TabPage count. The keys are "button name/tab
                // text", for example "PayBill/Purchases", and each value is whether the button is
                // enabled. A repeated key would make ToDictionary throw.
                var buttons = ViewJoinTests.Buttons(ViewJoinTests.View(file, UIViewType.CommandCentre)).Where(b => b.Parent.Parent is TabPage).ToDictionary(b => b.Name + "/" + b.Parent.Parent.Text, b => b.Enabled);
                // Any enabled sales, purchases or payroll button fails this check. Banking and the
                // card file must still be enabled.
                Assert.False(buttons["SaleInvoice/Sales"] || buttons["PayBill/Purchases"] || buttons["ProcessPayroll/Payroll"]);
                Assert.True(buttons["SpendMoney/Banking"] && buttons["CardList/Card File"]);
                Assert.Null(ScreenReachTests.FromScreensMenu(file, UIViewType.UserAccess));
                Assert.Null(ScreenReachTests.FromScreensMenu(file, UIViewType.CompanyInfo));
                // Last() reads the alert from the CompanyInfo refusal, the latest one shown.
                Assert.Equal("Your role does not give you access to the screen \"CompanyInfo\".", alert.Messages.Last());
            }
        }

        [Fact]
        public void The_command_centre_tiles_show_the_counts_of_overdue_invoices_and_bills()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 7, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                // Both invoices fell due in the past, 10 and 5 days ago, so both count as overdue.
                // That gives "Overdue invoices: 2", while bills and In Tray documents, of which
                // there are none, read "none".
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 7, InvoiceNumber = "00000001", DateOccurred = DateTime.Today.AddDays(-40), DueDate = DateTime.Today.AddDays(-10), TotalAmount = 100 });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 2, CardId = 7, InvoiceNumber = "00000002", DateOccurred = DateTime.Today.AddDays(-40), DueDate = DateTime.Today.AddDays(-5), TotalAmount = 50 });
                database.Save();
                file.Reopen();
                file.Window.Show();
                file.Window.ShowCommandCentre();
                var tiles = Descendants(ViewJoinTests.View(file, UIViewType.CommandCentre)).OfType<Label>().ToList();
                // A tile's text ends in "..." while its count is loading. The wait ends when every
                // label shows a final value.
                ViewJoinTests.WaitFor(() => tiles.All(t => !t.Text.EndsWith("...")));
                // The labels are compared in the order the control walk returns them.
                Assert.Equal(new[] { "Overdue invoices: 2", "Overdue bills: none", "In Tray documents: none" }, tiles.Select(t => t.Text));
            }
        }

        [Fact]
        public void An_offline_file_uploaded_from_the_file_menu_is_not_uploaded_when_the_online_sign_in_is_cancelled()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                var offline = System.IO.Path.Combine(file.Folder, "Offline.hux");
                // The offline file is created and closed at once, so only its path is handed to
                // the upload.
                CompanyFileDatabase.Create(offline).Dispose();
                Assert.Contains(file.Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&File").DropDownItems.Cast<ToolStripItem>(), i => i.Text == "&Upload Company File...");

                // Answers the online sign-in with null, which stops the upload before anything is
                // sent.
                OnlineSignInAndFilesTests.AnswerSignIn(null);
                file.Window.UploadCompanyFile(offline);
                // The only message shown is that nobody is signed in. The upload is not flagged as
                // failed, and the open file keeps its original path.
                Assert.Equal(new[] { "The company file was not uploaded: nobody is signed in online." }, alert.Messages);
                Assert.False(file.Window.Controller.IsUploadFileFailed);
                Assert.Equal(file.Path, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).FilePath);
            }
        }

        [Fact]
        public void Two_documents_added_to_the_in_tray_are_listed_after_reopening_and_one_deleted_is_gone()
        {
            using (var file = new OpenCompanyFile())
            {
                // The alert answers Yes only to the delete confirmation. Any other prompt gets
                // Abort.
                file.Presenter.MessageBoxAlert = new PayRunTests.AnsweringAlert(m => m == "Delete this record?" ? DialogResult.Yes : DialogResult.Abort);
                file.Window.Show();
                var receipt = System.IO.Path.Combine(file.Folder, "Receipt.pdf");
                var scan = System.IO.Path.Combine(file.Folder, "Scan.png");
                // Writes both files to disk before they are added to the In Tray.
                System.IO.File.WriteAllBytes(receipt, new byte[] { 1, 2, 3 });
                System.IO.File.WriteAllBytes(scan, new byte[] { 4 });
                var inTray = ScreenReachTests.FromScreensMenu(file, UIViewType.InTray);
                Assert.Contains(ViewJoinTests.Buttons(inTray), b => b.Text == "Add Documents");
                inTray.AddInTrayDocuments(receipt, scan);
                // The controller's pending additions count drops to zero once both documents are
                // stored. The reopen waits for that.
                ViewJoinTests.WaitFor(() => ((VALNEVIK.Huxley.UI.Controllers.InTray.InTrayController)inTray.Controller).DataListAdditions.Count == 0);

                file.Reopen();
                inTray = ScreenReachTests.FromScreensMenu(file, UIViewType.InTray);
                ViewJoinTests.WaitFor(() => ViewJoinTests.Rows(inTray).Count == 2);
                // Names are sorted before the comparison, so the order of the list does not
                // matter.
                Assert.Equal(new[] { "Receipt.pdf", "Scan.png" }, ViewJoinTests.Rows(inTray).Cast<UIDocument>().Select(d => d.Name).OrderBy(n => n));

                var grid = inTray.Controls.OfType<DataGridView>().Single();
                // A DataGridView throws if CurrentCell is set to a hidden cell, so the row's first
                // visible cell is chosen.
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => ((UIDocument)r.DataBoundItem).Name == "Receipt.pdf").Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                // Delete is confirmed by the Yes answer set above. After the reopen only Scan.png
                // is left.
                ViewJoinTests.Press(inTray, "Delete");
                file.Reopen();
                inTray = ScreenReachTests.FromScreensMenu(file, UIViewType.InTray);
                ViewJoinTests.WaitFor(() => ViewJoinTests.Rows(inTray).Count == 1);
                Assert.Equal("Scan.png", ViewJoinTests.Rows(inTray).Cast<UIDocument>().Single().Name);
            }
        }

        [Fact]
        public void A_migration_is_led_to_the_upgraders_answer_that_it_cannot_read_the_older_file()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                var older = System.IO.Path.Combine(file.Folder, "Clearwater.myo");
                // A plain text file with the older extension cannot be read as an older company
                // file.
                System.IO.File.WriteAllText(older, "older format");
                var migrate = ScreenReachTests.FromScreensMenu(file, UIViewType.MigrateMyoFile);
                Assert.Contains(ViewJoinTests.Buttons(migrate), b => b.Text == "Migrate");

                migrate.Migrate(older);
                // The refusal names the full path of the file followed by the reason.
                Assert.Equal(new[] { older + " is not an older-format company file that can be read here." }, alert.Messages);
                // The temporary copy of the source that the migration made must no longer exist
                // afterwards.
                Assert.False(System.IO.File.Exists(((UIMigrateMyoFileSettings)migrate.DataRecord).TempSourceMyoFullFileName));
            }
        }

        [Fact]
        public void Signing_in_again_on_the_lock_screen_with_an_empty_name_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var lockScreen = ScreenReachTests.FromScreensMenu(file, UIViewType.VALNEVIK_LICENSING_LOCK_SCREEN);
                // An empty name is queued as the sign-in answer before Re Authenticate is pressed.
                OnlineSignInAndFilesTests.AnswerSignIn("");
                ViewJoinTests.Press(lockScreen, "Re Authenticate");
                // The screen writes the result of signing in again as text into the control named
                // ReAuthenticateAnswer.
                Assert.Equal("False", Descendants(lockScreen).Single(c => c.Name == "ReAuthenticateAnswer").Text);
            }
        }

        [Fact]
        public void The_screens_offer_no_method_their_views_call_for_themselves()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var texts = new List<string>();
                // The library browser is opened from the File menu below. This timer finds it
                // once, stops itself first so it runs only once, copies its button captions and
                // closes it.
                var timer = new Timer { Interval = 20 };
                timer.Tick += (s, e) =>
                {
                    var library = ViewJoinTests.View(file, UIViewType.LibraryBrowser);
                    if (library == null) return;
                    timer.Stop();
                    texts.AddRange(ViewJoinTests.Buttons(library).Select(b => b.Text));
                    library.Close();
                };
                timer.Start();
                file.Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&File").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "&Library...").PerformClick();
                // Opens each listed screen from the Screens menu so its buttons are among the open
                // views.
                foreach (var viewType in new[] { UIViewType.PreferencesEmail, UIViewType.ESAPayrolls, UIViewType.SaleInvoice, UIViewType.PayBill, UIViewType.ToDoList })
                {
                    ScreenReachTests.FromScreensMenu(file, viewType);
                }
                var tabs = Descendants(ViewJoinTests.View(file, UIViewType.ToDoList)).OfType<TabControl>().Single();
                // The To Do List is switched to its Recurring Sales tab before the captions of
                // every open view are gathered.
                tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(p => p.Text == "Recurring Sales");
                texts.AddRange(Application.OpenForms.OfType<GenericView>().SelectMany(ViewJoinTests.Buttons).Select(b => b.Text));
                // "Record" must be present, so the gather has reached real buttons. The forbidden
                // captions are matched by prefix with StartsWith.
                Assert.Contains("Record", texts);
                Assert.DoesNotContain(texts, t => new[] { "Stop Timer", "Redirect To Reset", "Cancel Pending", "Update Data Record", "Check Feature", "Reset Data Object", "Refresh Container", "Handle Secure", "Init Purge" }.Any(t.StartsWith));
            }
        }

        [Fact]
        public void A_markup_chosen_in_the_pricing_shortcut_settings_of_set_item_prices_sets_the_selling_price()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The item sells at 70. The stock movement below is 10 units for 600, so 60 each.
                database.Table<Item>().Add(new Item { Id = 1, ItemNumber = "A1", ItemName = "Stocked", IsSold = true, SoldItem = new SoldItem { BaseSellingPrice = 70 } });
                database.Table<ItemMovement>().Add(new ItemMovement { Id = 1, ItemId = 1, Date = DateTime.Today, Quantity = 10, Amount = 600 });
                database.Save();
                file.Window.Show();
                var prices = ScreenReachTests.FromScreensMenu(file, UIViewType.SetItemPricesList);
                ViewJoinTests.WaitFor(() => ViewJoinTests.Rows(prices).Count == 1);
                // Answers the shortcut dialog once it appears: apply to all items, markup 40, then
                // Record.
                var timer = new Timer { Interval = 20 };
                timer.Tick += (s, e) =>
                {
                    var shortcut = ViewJoinTests.View(file, UIViewType.SetItemPricesShortcut);
                    if (shortcut == null) return;
                    timer.Stop();
                    var settings = (UIItemPricingShortcut)Descendants(shortcut).OfType<PropertyGrid>().Single().SelectedObject;
                    settings.ApplyMethod = PricingApplyMethod.All;
                    settings.PercentMarkupValue = 40;
                    ViewJoinTests.Press(shortcut, "Record");
                };
                timer.Start();
                // Pressing this opens the shortcut dialog, which the timer answers. Applying and
                // saving then write the new prices.
                ViewJoinTests.Press(prices, "Set Item Prices Shortcut");
                ViewJoinTests.Press(prices, "Apply Pricing Shortcuts");
                ViewJoinTests.Press(prices, "Save");

                file.Reopen();
                // 84 is 60 raised by 40% (60 × 1.4). It is 600 over 10 units, not the previous
                // selling price of 70, that was marked up.
                Assert.Equal(84m, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Item>().Single().SoldItem.BaseSellingPrice);
            }
        }
    }
}
