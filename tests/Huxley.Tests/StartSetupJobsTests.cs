/*
 * Runs start and setup jobs through the real windows on a file made by
 * LedgerBankingJobsTests.NewFile: role limits on the Screens menu, the read-only summary and sales
 * numbering. NewFile puts a RecordingAlert on the presenter so a test can assert the exact
 * messages shown. Answering uses a timer to answer modal dialogs that block the thread while a
 * file opens. RecordSale fills a sale screen through its named controls. View, Press and WaitFor
 * come from ViewJoinTests through the using static directive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Start and setup jobs on a company file made by the new company file assistant: role limits on the Screens menu, the read-only summary, sales numbering.</summary>
    [Collection("Company file")]
    public class StartSetupJobsTests
    {
        /// <summary>
        /// Depth-first and pre-order: each child comes before its own descendants, and the whole
        /// subtree is walked.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>The file made anew by the assistant, its alerts recorded.</summary>
        private static OpenCompanyFile NewFile(out SetupUsersImportTests.RecordingAlert alert)
        {
            var file = LedgerBankingJobsTests.NewFile();
            // The chained assignment gives the caller's out variable and the presenter the same
            // recorder.
            file.Presenter.MessageBoxAlert = alert = new SetupUsersImportTests.RecordingAlert();
            return file;
        }

        /// <summary>Answers each dialog the program shows as it opens a file, once, by the action given for its screen.</summary>
        private static Timer Answering(Dictionary<UIViewType, Action<GenericView>> answers)
        {
            // HashSet.Add returns false for a form seen before, so each dialog instance is
            // answered once, even if it stays open across several ticks.
            var answered = new HashSet<Form>();
            // A Windows Forms timer ticks on the UI thread, so it keeps firing inside the message
            // loop of a modal dialog opened by the code under test.
            var timer = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                // Only visible modal views whose screen has an entry are answered. ToList copies
                // the set first, because an answer can close a form and change
                // Application.OpenForms during the loop.
                foreach (var dialog in Application.OpenForms.OfType<GenericView>().Where(f => f.Modal && f.Visible && answers.ContainsKey(f.ViewType) && answered.Add(f)).ToList())
                {
                    answers[dialog.ViewType](dialog);
                }
            };
            // The timer runs until the caller disposes it, which here happens at the end of the
            // using block.
            timer.Start();
            return timer;
        }

        /// <summary>The new sale on that screen for card C1, with a line of 80 on the first income account; recorded.</summary>
        private static void RecordSale(OpenCompanyFile file, UIViewType viewType)
        {
            // The ?. operators make a missing view or controller read as null, so the wait ends
            // only once the screen has a data record.
            WaitFor(() => ((IControllerBusinessObject)View(file, viewType)?.Controller)?.GetDataRecord() != null);
            var view = View(file, viewType);
            var card = (ComboBox)ViewFieldsTests.Field(view, null, "Card");
            // Picks the card by its display text. If no item matches, FindIndex gives -1, which
            // clears the selection.
            card.SelectedIndex = card.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "C1  Harbour Cafe");
            Press(view, "Add Line");
            var line = view.Controls.OfType<DataGridView>().Single().Rows[0];
            // Uses the first revenue account that is not a header. The grid's combo items are
            // matched by how they end, because an item's text can carry more than the account
            // name.
            var income = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().First(a => a.AccountType == AccountType.Revenue && !a.IsHeader).Name;
            line.Cells["Account"].Value = ((DataGridViewComboBoxCell)line.Cells["Account"]).Items.Cast<string>().First(a => a.EndsWith(income));
            // The amount is set as a decimal, 80m.
            line.Cells["Amount"].Value = 80m;
            Press(view, "Record");
        }

        [Fact]
        public void A_user_whose_role_denies_sales_is_refused_the_sales_screens_on_the_screens_menu_and_the_administrator_is_not()
        {
            using (var file = NewFile(out var alert))
            {
                file.Context().CreateService<IRoleService>();
                // Single also asserts that the file holds exactly one AccessPanel role.
                var accessPanel = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Role>().Single(r => r.SystemRoleId == SystemRoleId.AccessPanel).Id;
                file.Context().CreateService<IUserService>().CreateNewUser("Clerk", "secret", null, null, false, true, false, new List<int> { accessPanel });
                // The user is created in the database, so the reopen makes the sign-in run against
                // the saved user.
                file.Reopen();

                Assert.Equal(LoginResult.LoginSuccessful.ToString(), StartUsersJobsTests.SignIn(file, "Clerk", "secret"));
                Assert.Null(ScreenReachTests.FromScreensMenu(file, UIViewType.SalesRegister));
                // A refused screen returns null and shows a message that names the screen type.
                Assert.Equal("Your role does not give you access to the screen \"SalesRegister\".", alert.Messages.Last());
                Assert.Null(ScreenReachTests.FromScreensMenu(file, UIViewType.PayBill));
                // The same role still reaches the To Do List, so the refusal applies only to some
                // screens.
                Assert.NotNull(ScreenReachTests.FromScreensMenu(file, UIViewType.ToDoList));

                file.Reopen();
                // After another reopen the Administrator signs in with an empty password and
                // reaches the screen the clerk was refused.
                Assert.Equal(LoginResult.LoginSuccessful.ToString(), StartUsersJobsTests.SignIn(file, "Administrator", ""));
                Assert.NotNull(ScreenReachTests.FromScreensMenu(file, UIViewType.SalesRegister));
            }
        }

        [Fact]
        public void A_file_opened_read_only_shows_the_read_only_summary_when_opened_again()
        {
            using (var file = NewFile(out var alert))
            {
                var path = Path.Combine(file.Folder, "Harbour Cafe.myox");
                var summary = new List<string>();
                // Answers three dialogs: sign-in is pressed, the activation wizard is answered
                // with Open Read-Only, and the summary's label texts are copied before it is
                // closed.
                using (Answering(new Dictionary<UIViewType, Action<GenericView>>
                {
                    { UIViewType.Login, login => Press(login, "Sign In") },
                    { UIViewType.FileApplication_ActivationWizard, wizard => Press(wizard, "Open Read-Only") },
                    { UIViewType.FileApplication_ReadOnlyLicensingSummary, shown => { summary.AddRange(Descendants(shown).OfType<Label>().Select(l => l.Text)); shown.Close(); } },
                }))
                {
                    file.Window.Open(path);
                    // The first open chooses read-only and shows no summary. Only the second open
                    // of the same file shows it.
                    Assert.Empty(summary);
                    file.Window.Open(path);
                }

                Assert.Contains("This company file is read-only", summary);
                Assert.Contains("You can view this company file but not change it. To enter transactions, activate the company file: choose Activate from the File menu.", summary);
                // The menu named has it.
                Assert.Contains(file.Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&File").DropDownItems.OfType<ToolStripItem>(), i => i.Text.StartsWith("&Activate"));
                // The whole sequence must run without any alert.
                Assert.Empty(alert.Messages);
                Assert.True(file.Presenter.MainContext.IsReadOnly);
                Assert.NotNull(View(file, UIViewType.CommandCentre));
            }
        }

        [Fact]
        public void Next_sale_numbers_set_on_sales_numbering_are_taken_by_the_next_invoice_and_quote_and_the_screen_closes_untouched_without_asking()
        {
            using (var file = NewFile(out var alert))
            {
                var numbering = ScreenReachTests.FromScreensMenu(file, UIViewType.SalesNumbering);
                ((CheckBox)ViewFieldsTests.Field(numbering, null, "Use Separate Numbering")).Checked = true;
                // Rows are keyed by their type name, so a duplicate type name would make
                // ToDictionary throw.
                var rows = numbering.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().ToDictionary(r => (string)r.Cells["TypeName"].Value);
                Assert.True(rows["Invoice"].Cells["TypeName"].ReadOnly);
                rows["Invoice"].Cells["DisplayID"].Value = "NH-X";
                Press(numbering, "Record");
                // "NH-X" does not end in a digit, so Record is refused with one message and the
                // values are not taken.
                Assert.Equal("A next number must end in a digit.", alert.Messages.Single());
                rows["Invoice"].Cells["DisplayID"].Value = "NH-100";
                rows["Sales Quote"].Cells["DisplayID"].Value = "Q-7";
                Press(numbering, "Record");
                numbering.Close();

                file.Reopen();
                // Clearing the messages limits the next check to opening and closing the screen
                // after the reopen. Closing it unchanged must give no prompt and must dispose the
                // form.
                alert.Messages.Clear();
                numbering = ScreenReachTests.FromScreensMenu(file, UIViewType.SalesNumbering);
                numbering.Close();
                Assert.Empty(alert.Messages);
                Assert.True(numbering.IsDisposed);
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Adds customer C1 straight to the database and saves, so RecordSale can choose it
                // on both sale screens.
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Save();
                file.Window.ShowCommandCentre();
                var newInvoice = View(file, UIViewType.CommandCentre).Controls.Find("SaleInvoice", true).OfType<Button>().Single();
                ((TabControl)newInvoice.Parent.Parent.Parent).SelectedTab = (TabPage)newInvoice.Parent.Parent;
                newInvoice.PerformClick();
                RecordSale(file, UIViewType.SaleInvoiceView);
                // The quote screen is opened from the Screens menu, while the invoice was opened
                // from the Command Centre.
                ScreenReachTests.FromScreensMenu(file, UIViewType.SaleQuoteView);
                RecordSale(file, UIViewType.SaleQuoteView);

                file.Reopen();
                Assert.Empty(alert.Messages);
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // After the reopen the invoice must carry NH-100 and the quote Q-7, the next
                // numbers saved earlier.
                Assert.Equal("NH-100", database.Table<SaleEvent>().Single().InvoiceNumber);
                Assert.Equal("Q-7", database.Table<SaleQuote>().Single().InvoiceNumber);
            }
        }
    }
}
