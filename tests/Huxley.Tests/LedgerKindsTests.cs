using System;
using System.IO;
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.OnlinePayments;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.Education;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Ledger and banking kinds, payment methods, transactions opened from their lists and the bank feeds' account, by clicks on a new file, read back after reopening.</summary>
    [Collection("Company file")]
    public class LedgerKindsTests
    {
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        private static ComboBox Choice(Control view, string label) => (ComboBox)ViewFieldsTests.Field(view, null, label);

        private static string[] Texts(ComboBox choice) => choice.Items.Cast<object>().Select(choice.GetItemText).ToArray();

        /// <summary>Picks the item of that text as the user does (the drop-down's change committed).</summary>
        internal static void Pick(ComboBox choice, string text)
        {
            choice.SelectedIndex = Array.FindIndex(Texts(choice), t => t.EndsWith(text));
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(choice, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void An_account_of_each_kind_offered_and_a_card_of_the_kind_chosen_are_recorded()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                var kinds = new[] { "Asset", "Liability", "Equity", "Revenue", "CostOfSales", "Expense", "OtherIncome", "OtherExpense" };
                foreach (var kind in kinds)
                {
                    var account = ScreenReachTests.FromScreensMenu(file, UIViewType.Account);
                    Assert.Equal(kinds, Texts(Choice(account, "Account Type")));
                    Pick(Choice(account, "Account Type"), kind);
                    ViewFieldsTests.Field(account, null, "Account Number").Text = "1977";
                    ViewFieldsTests.Field(account, null, "Account Name").Text = "Odd " + kind;
                    Press(account, "Record");
                }
                var card = ScreenReachTests.FromScreensMenu(file, UIViewType.Card);
                Assert.Equal(new[] { "Customer", "Supplier", "Employee", "Personal" }, Texts(Choice(card, "Type")));
                Pick(Choice(card, "Kind"), "Supplier");
                card = View(file, UIViewType.Card);
                ViewFieldsTests.Field(card, null, "Name").Text = "Dockside Supplies";
                Press(card, "Record");

                file.Reopen();
                Assert.Equal(kinds.Select(k => Enum.Parse(typeof(AccountType), k)), kinds.Select(k => (object)Database(file).Table<Account>().Single(a => a.Name == "Odd " + k).AccountType));
                Assert.Equal(SubAccountType.Income, Database(file).Table<Account>().Single(a => a.Name == "Odd Revenue").SubType);
                Assert.Equal(CardType.Supplier, Database(file).Table<Card>().Single().Type);
                file.Presenter.ShowUIView(UIViewType.CardList, EntityInfo.Empty);
                var list = View(file, UIViewType.CardList);
                WaitFor(() => Rows(list).Count > 0);
                Assert.Equal("Supplier", list.Controls.OfType<DataGridView>().Single().Rows[0].Cells["Type"].FormattedValue);
            }
        }

        [Fact]
        public void A_receipt_by_a_payment_method_of_the_new_file_s_list_shows_it_on_receive_money()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                var receipt = ScreenReachTests.FromScreensMenu(file, UIViewType.ReceiveMoney);
                Pick(Choice(receipt, "Account"), "Cash on Hand");
                ViewFieldsTests.Field(receipt, null, "Received Amount").Text = "55";
                Press(receipt, "Add Line");
                var line = receipt.Controls.OfType<DataGridView>().Single().Rows[0];
                line.Cells["Account"].Value = ((DataGridViewComboBoxCell)line.Cells["Account"]).Items.Cast<string>().First(a => a.EndsWith("Interest Income"));
                line.Cells["Amount"].Value = 55m;
                Press(receipt, "Payment Details");
                var details = View(file, UIViewType.PaymentDetails);
                Assert.Equal(new[] { "Cash", "Cheque", "Credit Card", "Debit Card", "Direct Transfer", "Other" }, Texts(Choice(details, "Payment Method")));
                Assert.DoesNotContain(ViewFieldsTests.All(details).OfType<Label>(), l => l.Text == "Payment Method Id");
                Pick(Choice(details, "Payment Method"), "Cheque");
                ViewFieldsTests.Field(details, null, "Notes").Text = "Cheque 1042";
                details.Close();
                Assert.Equal(new[] { "Cheque", "Cheque 1042" }, new[] { Choice(receipt, "Payment Method").Text, ViewFieldsTests.Field(receipt, "Payment Details", "Notes").Text });
                Press(receipt, "Record");

                file.Reopen();
                var cheque = Database(file).Table<PaymentMethod>().Single(m => m.Description == "Cheque");
                Assert.Equal(PaymentType.Cheque, cheque.MethodType);
                Assert.Equal(cheque.Id, Database(file).Table<CashReceipt>().Single().PaymentBankingDetails.PaymentMethodId);
            }
        }

        private static void ChooseRow(GenericView list, Func<object, bool> row)
        {
            var grid = list.Controls.OfType<DataGridView>().Single();
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => row(r.DataBoundItem)).Cells.Cast<DataGridViewCell>().First(c => c.Visible);
        }

        [Fact]
        public void A_recorded_electronic_payment_opened_from_the_bank_register_is_sent_online_and_its_status_read()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                int bank = LedgerBankingJobsTests.AccountId(file, AccountType.Asset, "1110"), clearing = LedgerBankingJobsTests.AccountId(file, AccountType.Asset, "1180");
                var rent = LedgerBankingJobsTests.PayRent(file, clearing, 110m);
                file.Context().CreateService<IIntCashPaymentEventService>().InsertItem(new CashPayment { AccountId = bank, EventId = "EP000001", PaidAmount = 110m, DateOccurred = DateTime.Today, Lines = { new CashPaymentElectronicPaymentFromCashPaymentLine { AccountId = clearing, CashPaymentEventId = rent.Id, Amount = { Value = 110m } } } }, out _);

                file.Reopen();
                var folder = OnlineSignInAndFilesTests.AnswerSignIn("alex@example.com");
                var register = ScreenReachTests.FromScreensMenu(file, UIViewType.BankRegister);
                ChooseRow(register, r => ((UIBankRegisterSummary)r).IdNumber == "EP000001");
                Press(register, "Open");
                var payment = View(file, UIViewType.TabPrepareElectronicPayments);
                Press(payment, "Send Online");
                Assert.StartsWith("OK file:", ViewFieldsTests.All(payment).OfType<LinkLabel>().Single(l => l.Name == "OnlinePaymentPage").Text);

                file.Reopen();
                var sent = JsonConvert.DeserializeObject<ElectronicPaymentsOnlineClient.SentPayment>(File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "ElectronicPayments")).Single()));
                Assert.Equal(new object[] { "EP000001", 110m, "Awaiting approval" }, new object[] { sent.EventId, sent.Amount, sent.Status });
                OnlineSignInAndFilesTests.SignOut();
            }
        }

        [Fact]
        public void A_journal_found_in_find_transactions_opens_on_its_journal_screen()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                int bank = LedgerBankingJobsTests.AccountId(file, AccountType.Asset, "1110"), interest = LedgerBankingJobsTests.AccountId(file, AccountType.OtherIncome, "1000");
                file.Context().CreateService<IGeneralAccountingService>().InsertItem(new GeneralJournal { DateOccurred = DateTime.Today, Memo = "Interest", Lines = { new GeneralJournalLine { AccountId = bank, Amount = 30m }, new GeneralJournalLine { AccountId = interest, Amount = 30m, IsCredit = true } } }, out _);

                file.Reopen();
                var find = ScreenReachTests.FromScreensMenu(file, UIViewType.FindTransactions);
                Pick(Choice(find, "Account ID"), "Cheque Account");
                Press(find, "Search");
                WaitFor(() => Rows(find).Count > 0);
                ChooseRow(find, r => ((UIFindTransactionDebitCreditSummary)r).Memo == "Interest");
                Press(find, "Open");
                var journal = (UIGeneralAccountingEvent)View(file, UIViewType.JournalTransaction).DataRecord;
                Assert.Equal(("Interest", 2), (journal.Memo, journal.Lines.Count));
                var transactions = ScreenReachTests.FromScreensMenu(file, UIViewType.TransactionJournal);
                WaitFor(() => Rows(transactions).Count > 0);
                Press(transactions, "Open");
                Assert.Equal(2, Application.OpenForms.OfType<GenericView>().Count(v => v.ViewType == UIViewType.JournalTransaction));
            }
        }

        [Fact]
        public void Feed_lines_of_two_accounts_are_each_matched_in_bank_feeds_with_their_account_chosen()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                var import = ScreenReachTests.FromScreensMenu(file, UIViewType.ImportBankFeedEducationTransaction);
                Assert.Equal(new[] { "Cheque Account", "Cash on Hand", "Electronic Clearing Account", "Undeposited Funds", "Credit Card" }, Texts(ViewFieldsTests.All(import).OfType<ComboBox>().Single(c => c.Parent is TableLayoutPanel)).Select(t => t.Substring(t.IndexOf("  ") + 2)));
                import.Close();
                var payments = new[] { "1110", "1120" }.Select((number, i) =>
                {
                    var account = Database(file).Table<Account>().Single(a => a.AccountType == AccountType.Asset && a.AccountNumber == number);
                    var csv = Path.Combine(file.Folder, number + ".csv");
                    File.WriteAllText(csv, "Date,Amount,IsCredit,Description\n" + DateTime.Today.ToString("d/M/yyyy") + "," + (40 + i) + ",false,Rent\n");
                    var progress = file.Open<ImportBankFeedProgressController>(UIViewType.ImportBankFeedEducation, new EntityInfo(null, null, new UIAccountLookup(account), csv));
                    Press(View(file, UIViewType.ImportBankFeedEducation), "Import");
                    WaitFor(() => progress.ProgressMessage == "Import completed.");
                    View(file, UIViewType.ImportBankFeedEducation)?.Close();
                    return LedgerBankingJobsTests.PayRent(file, account.Id, 40 + i).Id;
                }).ToList();

                file.Reopen();
                var feeds = ScreenReachTests.FromScreensMenu(file, UIViewType.BankFeeds);
                foreach (var account in new[] { "Cheque Account", "Cash on Hand" })
                {
                    Pick(Choice(feeds, "Bank Feed Account"), account);
                    WaitFor(() => Rows(feeds).Count == 1 && ((UIBankFeedStatementLine)Rows(feeds)[0]).MatchStatus == VALNEVIK.Huxley.API.BankFeeds.MatchStatus.Approved);
                    ChooseRow(feeds, r => true);
                    Press(feeds, "Approve");
                }

                file.Reopen();
                Assert.Equal(payments.Cast<int?>(), Database(file).Table<BankFeedTransaction>().OrderBy(t => Math.Abs(t.Amount)).Select(t => t.BusinessEventId));
            }
        }
    }
}
