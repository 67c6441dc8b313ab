/*
 * Drives the ledger and banking screens of a company file the way a user would, through menus,
 * buttons, grids and drop-downs, and then checks what the database stored. Each test works on its
 * own file inside a using block, so the file is disposed when the test ends. The xUnit collection
 * attribute stops these tests from running in parallel with others in the same collection. Most
 * tests follow the same order: click through a job, reopen the file so the results come from the
 * store and not from open screens, then assert on its tables. Prompts are answered either by a
 * Windows Forms timer that works the modal dialog, or by an alert object that records each message
 * and returns set answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.EasySetupAssistant;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Ledger and banking jobs done through the screens' buttons on a file made by the new company file assistant: the month to convert, opening balances, bank files, bank feeds and reconciling.</summary>
    [Collection("Company file")]
    public class LedgerBankingScreensTests
    {
        /// <summary>
        /// Casts the presenter's active file to the concrete database type so tables can be queried
        /// directly. The cast throws if some other kind of file is active.
        /// </summary>
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        [Fact]
        public void A_file_made_with_month_to_convert_9_converts_in_september_of_its_financial_year_and_its_assistant_lists_that_month_s_accounts()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                // Written inside the timer's handler and read only after the menu click returns,
                // so it holds the assistant's own proposed year.
                short year = 0;
                // A Windows Forms timer ticks on the UI thread. Its ticks keep arriving while the
                // modal assistant blocks PerformClick below, so every 20 ms the handler can look
                // for the topmost modal form and work it.
                var timer = new Timer { Interval = 20 };
                timer.Tick += (s, e) =>
                {
                    // OpenForms lists forms in the order they opened, so the last modal one is the
                    // dialog currently on top.
                    var dialog = Application.OpenForms.OfType<Form>().LastOrDefault(f => f.Modal);
                    if (!(dialog is GenericView view && view.ViewType == UIViewType.NewCompanyFile))
                    {
                        // The sign-in asked as the new file opens is left unanswered.
                        dialog?.Close();
                        // The timer keeps polling only while no modal form exists. Once it closes
                        // some other dialog, it turns itself off. The order is: the assistant is
                        // filled and recorded, the next ticks find nothing and keep polling, and
                        // the sign-in prompt that follows is closed and ends the polling.
                        timer.Enabled = dialog == null;
                        return;
                    }
                    ViewFieldsTests.Field(view, null, "Company Name").Text = "Harbour Cafe";
                    ViewFieldsTests.Field(view, null, "Database Name").Text = "Harbour Cafe";
                    ViewFieldsTests.Field(view, null, "Folder").Text = file.Folder;
                    // Month 9 is the month to convert that this test checks against the stored
                    // convert date.
                    ViewFieldsTests.Field(view, null, "Month To Convert").Text = "9";
                    // Reads back the assistant's default financial year so the expected date
                    // follows whatever year the assistant proposes.
                    year = short.Parse(ViewFieldsTests.Field(view, null, "Current Financial Year").Text);
                    // Recording creates the new file. The timer stays enabled so it can dismiss
                    // the dialog that follows.
                    Press(view, "Record");
                };
                timer.Start();
                // Finds the menu entries by their ampersand accelerator texts. The call blocks
                // until the modal assistant closes, while the timer works the assistant meanwhile.
                file.Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&File").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "&New Company File...").PerformClick();
                // Stopped here because the timer is still enabled if no second dialog appeared.
                timer.Stop();

                // The new file must be the only one in the folder besides the test's own file;
                // Single throws if the assistant wrote none or several.
                var made = Directory.GetFiles(file.Folder).Single(f => f != file.Path);
                // Makes the new file active, so the Database helper and the screens opened next
                // both use it.
                file.Presenter.SetActiveCompanyFile(CompanyFileDatabase.Open(made));
                // The convert date is the first of September of the year before the assistant's
                // financial year. For example, if the field showed Y, the expected date is 1
                // September of Y − 1.
                Assert.Equal(new DateTime(year - 1, 9, 1), Database(file).Single<CompanySettings>().ConvertDate);
                var accounts = ScreenReachTests.FromScreensMenu(file, UIViewType.ESAAccounts);
                // Polls until the list has rows before reading their names.
                WaitFor(() => Rows(accounts).Count > 0);
                var names = Rows(accounts).Cast<UIAccountWizardSummary>().Select(a => a.Name).ToList();
                Assert.Contains("Rent", names);
                Assert.Contains("Cheque Account", names);
                // The balancing account must not be offered among the accounts to set up.
                Assert.DoesNotContain("Historical Balancing", names);
            }
        }

        [Fact]
        public void On_a_new_file_an_ordinary_cheque_payment_is_not_listed_as_waiting_to_be_paid_electronically()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                var clearing = Database(file).Table<Account>().Single(a => a.Name == "Electronic Clearing Account");
                // On a new file, the electronic default account setting points at the clearing
                // account found by name.
                Assert.Equal(clearing.Id, Database(file).Table<DefaultAccount>().Single(d => d.SettingType == DefaultAccountSettingType.Electronic).AccountId);
                // A rent payment of 40 from the ordinary account numbered 1110, followed by one of
                // 60 through the clearing account.
                LedgerBankingJobsTests.PayRent(file, LedgerBankingJobsTests.AccountId(file, AccountType.Asset, "1110"), 40m);
                LedgerBankingJobsTests.PayRent(file, clearing.Id, 60m);

                // The banking tab is passed in the entity info so that tab's buttons are present
                // on the command centre.
                file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, VALNEVIK.Huxley.UI.Controllers.CommandCentre.CommandCentreTabType.Banking));
                Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "TabPrepareElectronicPayments").PerformClick();
                var waiting = file.Window.MdiChildren.OfType<GenericView>().Single(v => v.ViewType == UIViewType.TabPrepareElectronicPayments).Controls.OfType<DataGridView>().Single();
                // Only the 60 paid through the clearing account is listed; the 40 cheque payment
                // is not.
                Assert.Equal(new[] { 60m }, waiting.Rows.Cast<DataGridViewRow>().Select(r => ((VALNEVIK.Huxley.UI.Model.Facades.Banking.UIPrepareElectronicPaymentSummary)r.DataBoundItem).Amount));
            }
        }

        [Fact]
        public void A_rule_whose_contains_condition_is_read_by_name_is_made_on_its_screen_and_makes_the_receipt_of_a_feed_line()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                var bank = Database(file).Table<Account>().Single(a => a.Name == "Cheque Account");
                var rules = ScreenReachTests.FromScreensMenu(file, UIViewType.BankFeedsTransactionRuleList);
                // Starts a receive-money rule, which opens the rule screen fetched next.
                Press(rules, "New Receive Money");
                var rule = View(file, UIViewType.BankFeedRule);
                ViewFieldsTests.Field(rule, null, "Name").Text = "Takings";
                var grids = rule.Controls.OfType<DataGridView>().ToList();
                // The first grid holds the conditions. The row whose match reads String Contains
                // must already be tied to the statement line description.
                var contains = grids[0].Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["CriteriaMatch"].FormattedValue == "String Contains");
                Assert.Equal("Statement Line Description", contains.Cells["CriteriaField"].FormattedValue);
                contains.Cells["CriteriaValue"].Value = "Harbour";
                // The second grid holds the allocation. Its first row's account is chosen by the
                // combo item ending in the account name, since items carry the account number
                // before the name.
                var account = grids[1].Rows[0].Cells["AccountId"];
                account.Value = ((DataGridViewComboBoxCell)account).Items.Cast<string>().Single(c => c.EndsWith("Interest Income"));
                Press(rule, "Record");
                var csv = Path.Combine(file.Folder, "feed.csv");
                // A one-line feed dated today, crediting 200, whose description contains the
                // rule's text.
                File.WriteAllText(csv, "Date,Amount,IsCredit,Description\n" + DateTime.Today.ToString("d/M/yyyy") + ",200,true,Harbour Markets\n");
                // Opens the import screen with the bank account and the CSV path already supplied,
                // and keeps its controller for reading progress.
                var import = file.Open<VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.Education.ImportBankFeedProgressController>(UIViewType.ImportBankFeedEducation, new EntityInfo(null, null, new VALNEVIK.Huxley.UI.Model.Facades.Accounts.UIAccountLookup(bank), csv));
                Press(View(file, UIViewType.ImportBankFeedEducation), "Import");
                // The import runs asynchronously, so the test polls for the completion message.
                WaitFor(() => import.ProgressMessage == "Import completed.");

                // Reopened so the bank feeds screen reads the imported line from the store.
                file.Reopen();
                file.Presenter.ShowUIView(UIViewType.BankFeeds, EntityInfo.Empty);
                var feeds = View(file, UIViewType.BankFeeds);
                WaitFor(() => Rows(feeds).Count > 0);
                var grid = feeds.Controls.OfType<DataGridView>().First();
                // The current cell has to be a visible one, because DataGridView refuses an
                // invisible cell as current.
                grid.CurrentCell = grid.Rows[0].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                Press(feeds, "Approve");

                file.Reopen();
                var income = Database(file).Table<Account>().Single(a => a.Name == "Interest Income").Id;
                // Approving the line creates a receipt whose line posts the full 200 to the
                // account chosen in the rule.
                Assert.Equal(200m, Database(file).Table<CashReceipt>().Single().Lines.Single(l => l.AccountId == income).Amount);
            }
        }

        [Fact]
        public void Reconcile_closed_while_its_unmatched_statement_lines_are_open_closes_both_without_an_error()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // A recorded rent payment of 110, which the statement's debit line can match.
                LedgerBankingJobsTests.PayRent(file, LedgerBankingJobsTests.AccountId(file, AccountType.Asset, "1110"), 110m);
                // Exceptions raised while the UI thread handles messages go to
                // Application.ThreadException. This list collects them so the test can assert that
                // none occurred.
                var errors = new System.Collections.Generic.List<Exception>();
                System.Threading.ThreadExceptionEventHandler failed = (sender, e) => errors.Add(e.Exception);
                Application.ThreadException += failed;
                try
                {
                    file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, VALNEVIK.Huxley.UI.Controllers.CommandCentre.CommandCentreTabType.Banking));
                    Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "Reconcile").PerformClick();
                    var reconcile = View(file, UIViewType.Reconcile);
                    var account = (ComboBox)ViewFieldsTests.Field(reconcile, null, "Account");
                    // Chooses the combo item ending in the account name. If no item matches,
                    // FindIndex gives -1, which clears the selection.
                    account.SelectedIndex = account.Items.Cast<object>().ToList().FindIndex(c => c.ToString().EndsWith("Cheque Account"));
                    var statement = Path.Combine(file.Folder, "statement.qif");
                    // A two-entry QIF statement. The outgoing 110 corresponds to the rent payment,
                    // while the 55.05 deposit has nothing recorded against it, so the
                    // unmatched-lines screen has at least one row.
                    File.WriteAllText(statement, "!Type:Bank\nD" + DateTime.Today.ToString("dd/MM/yyyy") + "\nT-110.00\nPRent\n^\nD" + DateTime.Today.ToString("dd/MM/yyyy") + "\nT55.05\nPDeposit\n^\n");
                    // Loads the statement straight from the path, without any file dialog.
                    reconcile.GetStatement(statement);
                    var unmatched = View(file, UIViewType.UnmatchedStatementTransactions);
                    Assert.NotEmpty(Rows(unmatched));

                    Press(reconcile, "Close");
                    // Lets pending messages run so both screens finish closing before their
                    // disposed flags are read.
                    Application.DoEvents();
                    Assert.Equal((true, true), (reconcile.IsDisposed, unmatched.IsDisposed));
                    Assert.Empty(errors);
                }
                finally
                {
                    // The event is static and lives for the whole process, so the handler is
                    // removed even when an assertion fails, to keep it out of later tests.
                    Application.ThreadException -= failed;
                }
            }
        }

        [Fact]
        public void Opening_balances_of_two_accounts_typed_on_account_opening_balances_are_recorded_on_closing_with_their_difference_in_historical_balancing()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // Every prompt is answered Yes and its text is recorded.
                var alert = new PayRunTests.AnsweringAlert(m => DialogResult.Yes);
                file.Presenter.MessageBoxAlert = alert;
                var view = ScreenReachTests.FromScreensMenu(file, UIViewType.AccountOpeningBalances);
                WaitFor(() => Rows(view).Count > 0);
                var grid = view.Controls.OfType<DataGridView>().Single();
                // The banking details column stays hidden on this screen.
                Assert.False(grid.Columns["BankingDetails"].Visible);
                foreach (var (name, balance) in new[] { ("Cash on Hand", "2600"), ("Loan", "1850") })
                {
                    PurchasesInventoryTests.Type(grid, grid.Rows.Cast<DataGridViewRow>().Single(r => ((VALNEVIK.Huxley.UI.Model.Facades.Accounts.UIAccount)r.DataBoundItem).AccountName == name).Index, "OpeningBalance", balance);
                }
                Press(view, "Close");
                // Closing with typed balances asks exactly once whether to save, and Yes saves
                // them.
                Assert.Equal("Save the changes to this record?", alert.Messages.Single());

                file.Reopen();
                // The asset of 2600 against the liability of 1850 leaves 2600 − 1850 = 750
                // unbalanced. That difference is expected as the opening balance of Historical
                // Balancing.
                Assert.Equal(new[] { 2600m, 1850m, 750m }, new[] { "Cash on Hand", "Loan", "Historical Balancing" }.Select(n => Database(file).Table<Account>().Single(a => a.Name == n).OpeningBalance));
            }
        }

        [Fact]
        public void Budget_figures_typed_ask_to_be_saved_as_account_budget_closes_and_are_kept_by_yes_dropped_by_no_and_saved_by_save_budget_without_asking()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // The answers are dequeued one per prompt, in order. If a fourth prompt appeared,
                // the empty queue's Dequeue would throw.
                var answers = new System.Collections.Generic.Queue<DialogResult>(new[] { DialogResult.Cancel, DialogResult.Yes, DialogResult.No });
                var alert = new PayRunTests.AnsweringAlert(m => answers.Dequeue());
                file.Presenter.MessageBoxAlert = alert;
                // Opens the budget screen filtered to profit and loss accounts. It is called again
                // after each close because every close disposes the screen.
                Func<GenericView> open = () =>
                {
                    var view = ScreenReachTests.FromScreensMenu(file, UIViewType.AccountBudget);
                    LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(view, null, "type"), "ProfitAndLoss");
                    return view;
                };
                Func<GenericView, string, DataGridViewRow> row = (view, name) => view.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Single(r => ((VALNEVIK.Huxley.UI.Model.Facades.Budgets.UIAccountBudget)r.DataBoundItem).AccountName == name);
                // Types an amount into the named account's row under the given period column.
                Action<GenericView, string, string, string> type = (view, name, period, amount) => PurchasesInventoryTests.Type(view.Controls.OfType<DataGridView>().Single(), row(view, name).Index, period, amount);
                // Closed with figures typed, Cancel keeps the screen open and Yes saves them; typed again, No drops them; Save Budget keeps them and closing asks nothing.
                var budget = open();
                type(budget, "Rent", "Period3", "777");
                type(budget, "Electricity", "Period5", "120");
                // The first prompt gets Cancel, so the screen stays open, as the next assertion
                // checks.
                Press(budget, "Close");
                Assert.False(budget.IsDisposed);
                // The second prompt gets Yes, which saves 777 and 120.
                Press(budget, "Close");
                budget = open();
                type(budget, "Rent", "Period3", "1");
                // The third prompt gets No, so the 1 typed over Rent is dropped and 777 stays.
                Press(budget, "Close");
                budget = open();
                type(budget, "Insurance", "Period1", "60");
                Press(budget, "Save Budget");
                // After Save Budget, closing raises no prompt. That is why only three messages
                // were recorded.
                Press(budget, "Close");
                Assert.True(budget.IsDisposed);
                Assert.Equal(Enumerable.Repeat("Save the changes to this record?", 3), alert.Messages);

                file.Reopen();
                budget = open();
                // Each cell's value is cast to decimal; an empty cell would make the cast throw.
                Assert.Equal(new[] { 777m, 120m, 60m }, new[] { ("Rent", "Period3"), ("Electricity", "Period5"), ("Insurance", "Period1") }.Select(f => (decimal)row(budget, f.Item1).Cells[f.Item2].Value));
            }
        }

        [Fact]
        public void A_job_s_budget_from_its_job_screen_and_its_opening_balance_for_the_job_chosen_are_kept()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // The job is inserted through its service directly, not typed on a screen.
                file.Context().CreateService<VALNEVIK.Huxley.API.Services.Entities.IJobService>().InsertItem(new Job { Identifier = "J100", Name = "Harbour fit-out" });
                var jobs = ScreenReachTests.FromScreensMenu(file, UIViewType.JobList);
                WaitFor(() => Rows(jobs).Count > 0);
                // Opens the job listed in the job list, then reaches its budgets from the job
                // screen.
                Press(jobs, "Open");
                Press(View(file, UIViewType.Job), "Budgets");
                var budgets = View(file, UIViewType.JobBudgets);
                // The budgets screen shows the job it was opened from.
                Assert.Contains("Harbour fit-out", ViewFieldsTests.Field(budgets, null, "Current Job").Text);
                var balances = ScreenReachTests.FromScreensMenu(file, UIViewType.JobBalances);
                var job = (ComboBox)ViewFieldsTests.Field(balances, null, "Current Job");
                // The balances screen is reached from the menu, so its job has to be chosen by the
                // name contained in the combo item.
                job.SelectedIndex = job.Items.Cast<object>().ToList().FindIndex(j => j.ToString().Contains("Harbour fit-out"));
                // Both screens take the same steps: wait for rows, type into the Service Income
                // row, then record. Only the column and the amount differ.
                foreach (var (view, column, amount) in new[] { (budgets, "Budget", "2000"), (balances, "OpeningBalance", "1500") })
                {
                    WaitFor(() => Rows(view).Count > 0);
                    var grid = view.Controls.OfType<DataGridView>().Single();
                    PurchasesInventoryTests.Type(grid, grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["AccountName"].Value == "Service Income").Index, column, amount);
                    Press(view, "Record");
                }

                file.Reopen();
                // Single is taken over nonzero budgets of that account, so other stored zero
                // budget rows are not counted.
                Assert.Equal(2000m, Database(file).Table<JobBudget>().Single(b => b.Budget != 0 && b.AccountName == "Service Income").Budget);
                Assert.Equal(1500m, Database(file).Table<JobBalance>().Single(b => b.AccountName == "Service Income").OpeningBalance);
            }
        }

        [Fact]
        public void Gst_settings_chosen_on_bas_information_are_recorded()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                var view = ScreenReachTests.FromScreensMenu(file, UIViewType.BASInformation);
                var frequency = (ComboBox)ViewFieldsTests.Field(view, null, "GSTReporting Freq");
                frequency.SelectedIndex = frequency.Items.IndexOf(VALNEVIK.Huxley.API.Enums.BASGSTReportinFreq.Quarterly);
                // Setting SelectedIndex in code does not raise SelectionChangeCommitted. The
                // protected OnSelectionChangeCommitted is therefore called by reflection so the
                // screen reacts as it would to a user's choice.
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(frequency, new object[] { EventArgs.Empty });
                ((CheckBox)ViewFieldsTests.Field(view, null, "Has FBTObligations")).Checked = true;
                Press(view, "Record");

                file.Reopen();
                var options = file.Context().CreateService<VALNEVIK.Huxley.API.Services.Entities.IBASLinkOptionsService>().GetBASLinkOptions();
                // Both chosen settings are read back through the service after reopening.
                Assert.Equal((VALNEVIK.Huxley.API.Enums.BASGSTReportinFreq.Quarterly, true), (options.GSTReportingFreq, options.HasFBTObligations));
            }
        }

        [Fact]
        public void Prepare_electronic_payments_refuses_a_record_with_nothing_ticked_and_asks_before_paying_from_an_account_without_bank_files()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // Every prompt is answered No.
                var alert = new PayRunTests.AnsweringAlert(m => DialogResult.No);
                file.Presenter.MessageBoxAlert = alert;
                // Only a payment made through the clearing account is waiting to be paid
                // electronically.
                LedgerBankingJobsTests.PayRent(file, Database(file).Table<Account>().Single(a => a.Name == "Electronic Clearing Account").Id, 60m);
                file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, VALNEVIK.Huxley.UI.Controllers.CommandCentre.CommandCentreTabType.Banking));
                Buttons(View(file, UIViewType.CommandCentre)).Single(b => b.Name == "TabPrepareElectronicPayments").PerformClick();
                var view = View(file, UIViewType.TabPrepareElectronicPayments);
                var account = (ComboBox)ViewFieldsTests.Field(view, null, "Account");
                account.SelectedIndex = account.Items.Cast<object>().ToList().FindIndex(c => c.ToString().EndsWith("Cheque Account"));
                // Recording with nothing ticked is refused with the message checked next.
                Press(view, "Record");
                Assert.Equal("Select at least one payment to pay.", alert.Messages.Last());

                view.Controls.OfType<DataGridView>().Single().Rows[0].Cells["RemittanceCheckState"].Value = true;
                // Ticking the first payment makes the paid amount equal its 60.
                Assert.Equal(60m, decimal.Parse(ViewFieldsTests.Field(view, null, "Paid Amount").Text));
                Press(view, "Record");
                // The chosen account is not set to create bank files, so the screen asks before
                // paying. The No answer stops it.
                Assert.Contains("not set to create bank files", alert.Messages.Last());

                file.Reopen();
                // Only the rent payment is stored; no electronic payment was recorded.
                Assert.Equal(new[] { "Rent" }, Database(file).Table<CashPayment>().Select(p => p.Memo));
            }
        }

        [Fact]
        public void A_bank_feed_is_imported_into_the_account_chosen_on_the_import_screen()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                var csv = Path.Combine(file.Folder, "feed.csv");
                File.WriteAllText(csv, "Date,Amount,IsCredit,Description\n" + DateTime.Today.ToString("d/M/yyyy") + ",45.50,false,Coffee Beans Co\n");
                var view = ScreenReachTests.FromScreensMenu(file, UIViewType.ImportBankFeedEducationTransaction);
                // The account choice is the only combo box inside the screen's table layout panel.
                var account = view.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<ComboBox>().Single();
                account.SelectedIndex = account.Items.Cast<object>().ToList().FindIndex(c => c.ToString().EndsWith("Cash on Hand"));
                var import = (VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.Education.ImportBankFeedEducationTransactionController)view.Controller;
                // The file's path, typed in the screen's values.
                import.FilePath = csv;
                Press(view, "Import");
                // Unlike the import reached with an entity info, this import reports success
                // synchronously, so no polling is needed.
                Assert.Equal("Import successful.", import.ImportMessage);

                file.Reopen();
                var cash = Database(file).Table<Account>().Single(a => a.Name == "Cash on Hand").Id;
                // The feed line with IsCredit false is stored as a negative amount, so 45.50
                // becomes −45.50, on the account chosen on the screen.
                Assert.Equal(new[] { (cash, -45.50m) }, Database(file).Table<BankFeedTransaction>().Select(t => (t.AccountId, t.Amount)));
            }
        }
    }
}
