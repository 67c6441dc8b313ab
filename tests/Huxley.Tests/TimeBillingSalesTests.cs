/*
 * Drives time billing, sales and card screens of a new company file by clicking and typing into
 * their controls, then reopens the file and checks what the database stored. NewFile adds a
 * customer and a supplier card to a file made by LedgerBankingJobsTests, and some tests also seed
 * activities, jobs or sales directly. Screens are reached through Command Centre buttons, the
 * screens menu or the card list. The helpers choose drop-down rows, pick grid combo values and
 * type into grid cells as a user would. AnsweringAlert stubs answer the message boxes, and their
 * recorded messages and answers decide which card changes are kept.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Time billing and sales jobs done by clicks on a file made by the new company file assistant, read back after reopening.</summary>
    [Collection("Company file")]
    public class TimeBillingSalesTests
    {
        /// <summary>
        /// Card ids of the customer and supplier added by NewFile. Some tests add an employee card
        /// as id 3.
        /// </summary>
        private const int Customer = 1, Supplier = 2;

        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>A new file with a customer and a supplier.</summary>
        private static OpenCompanyFile NewFile()
        {
            // The cards are written and saved straight through the database, and the caller
            // disposes the returned file.
            var file = LedgerBankingJobsTests.NewFile();
            Database(file).Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe", IsIndividual = false });
            Database(file).Table<Card>().Add(new Card { Id = Supplier, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
            Database(file).Save();
            return file;
        }

        /// <summary>
        /// Records a one-line sale to the customer through the sale service and returns its id. The
        /// line goes to the first revenue account that is not a header, and the register test
        /// passes a negative amount to get a credit.
        /// </summary>
        private static int Sale(OpenCompanyFile file, decimal amount)
        {
            var sales = file.Context().CreateService<ISaleEventService>();
            var sale = (SaleEvent)sales.GetNewItem();
            sale.CardId = Customer;
            sale.Lines.Add(new SaleLine { Description = "Catering", Amount = amount, AccountId = Database(file).Table<Account>().First(a => a.AccountType == AccountType.Revenue && !a.IsHeader).Id });
            return sales.InsertItem(sale).Id;
        }

        /// <summary>The drop-down beside the label of that text.</summary>
        private static ComboBox Choice(Control view, string label) => (ComboBox)ViewFieldsTests.Field(view, null, label);

        /// <summary>Opens the screen from its button on that tab of the Command Centre.</summary>
        private static GenericView FromCommandCentre(OpenCompanyFile file, CommandCentreTabType tab, UIViewType viewType)
        {
            // The tab is passed through EntityInfo so that the Command Centre opens on it. The
            // button is then found by its Name, which equals the view type's name.
            file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, tab));
            Buttons(ViewFieldsTests.All(View(file, UIViewType.CommandCentre)).OfType<TabControl>().Single().SelectedTab).Single(b => b.Name == viewType.ToString()).PerformClick();
            return View(file, viewType);
        }

        /// <summary>The drop-down's row whose text has that in it is chosen.</summary>
        private static void Choose(ComboBox choice, string text) => choice.SelectedIndex = choice.Items.Cast<object>().ToList().FindIndex(i => i.ToString().Contains(text));

        /// <summary>The text typed into the cell of the grid's row and column.</summary>
        private static void Type(DataGridView grid, int row, string column, string text)
        {
            // The cell must be made current before BeginEdit, which edits only the current cell.
            // The assert fails if the cell cannot be edited.
            grid.CurrentCell = grid.Rows[row].Cells[column];
            Assert.True(grid.BeginEdit(true));
            // The text goes into the editing control, and EndEdit commits it through the grid as
            // typing would.
            grid.EditingControl.Text = text;
            grid.EndEdit();
        }

        /// <summary>The row of the drop-down column whose text has that in it is chosen in the grid's row.</summary>
        private static void Pick(DataGridView grid, int row, string column, string text)
        {
            var choices = grid.Columns.OfType<DataGridViewComboBoxColumn>().Single(c => c.Name == column);
            // Unlike Type, this sets the cell's value directly, to the first item containing the
            // text. First throws if no item does.
            grid.Rows[row].Cells[choices.Index].Value = choices.Items.Cast<string>().First(i => i.Contains(text));
        }

        [Fact]
        public void Two_activities_and_a_slip_from_each_slip_screen_are_billed_on_a_time_billing_invoice_after_which_the_customer_leaves_the_list()
        {
            using (var file = NewFile())
            {
                // An employee card that acts as the slips' provider.
                Database(file).Table<Card>().Add(new Card { Id = 3, Type = CardType.Employee, CardID = "E1", Name = "Provider" });
                // The card screen keeps a company's name as its name, with an empty company name.
                Database(file).Table<Card>().Single(c => c.Id == Customer).CompanyName = "";
                Database(file).Save();
                // Both activities post to the first non-header revenue account.
                var income = Database(file).Table<Account>().First(a => a.AccountType == AccountType.Revenue && !a.IsHeader).Name;
                // Two activities are made on the Activity screen: CONSULT at 100 per unit and
                // TRAVEL at 50.
                foreach (var (id, rate) in new[] { ("CONSULT", "100"), ("TRAVEL", "50") })
                {
                    var activity = FromCommandCentre(file, CommandCentreTabType.TimeBilling, UIViewType.Activity);
                    ViewFieldsTests.Field(activity, null, "Activity Id").Text = id;
                    ViewFieldsTests.Field(activity, null, "Activity Name").Text = id.ToLower();
                    ViewFieldsTests.Field(activity, null, "Rate").Text = rate;
                    Choose(Choice(activity, "Income Account"), income);
                    // The first sold tax code in the list is taken.
                    Choice(activity, "Sold Tax Code").SelectedIndex = 0;
                    Press(activity, "Record");
                }

                var log = FromCommandCentre(file, CommandCentreTabType.TimeBilling, UIViewType.ActivityLog);
                Press(log, "New");
                // The slip is found among the main window's MDI children by its view type.
                var slip = file.Window.MdiChildren.OfType<GenericView>().Single(v => v.ViewType == UIViewType.ActivitySlip);
                Choose(Choice(slip, "Card"), "Provider");
                Choose(Choice(slip, "Customer"), "Harbour Cafe");
                Choose(Choice(slip, "Activity"), "CONSULT");
                // Two CONSULT units at 100 make 200.
                ViewFieldsTests.Field(slip, null, "Unit Count").Text = "2";
                ViewFieldsTests.Field(slip, null, "Notes").Text = "Menu review";
                Press(slip, "Record");
                Assert.Single(Database(file).Table<ActivitySlip>());

                var slips = ScreenReachTests.FromScreensMenu(file, UIViewType.MultipleActivitySlipList);
                ScreenReachTests.Loaded(slips);
                Choose(Choice(slips, "Card"), "Provider");
                // Filtered to the provider, the list loads the slip just recorded as row 0, so the
                // added line becomes row 1.
                WaitFor(() => Rows(slips).Count == 1);
                Press(slips, "Add Line");
                var grid = slips.Controls.OfType<DataGridView>().Single();
                Pick(grid, 1, "Activity", "TRAVEL");
                Pick(grid, 1, "Customer", "Harbour Cafe");
                // Three TRAVEL units at 50 make 150.
                Type(grid, 1, "UnitCount", "3");
                Press(slips, "Record");
                file.Reopen();

                Assert.Equal(new[] { 100m, 50m }, Database(file).Table<Activity>().OrderBy(a => a.Id).Select(a => a.Rate));
                var stored = Database(file).Table<ActivitySlip>().OrderBy(s => s.Id).ToList();
                // Each slip keeps its activity's rate. The second slip had no notes typed, so its
                // Notes is null.
                Assert.Equal(new[] { (2m, 100m, "Menu review"), (3m, 50m, (string)null) }, stored.Select(s => (s.UnitCount, s.Rate, s.Notes)));
                Assert.All(stored, s => Assert.Equal((3, (int?)Customer), (s.ProviderCardId, s.CardId)));

                var customers = ScreenReachTests.FromScreensMenu(file, UIViewType.TimeBillingCustomersList);
                WaitFor(() => Rows(customers).Count > 0);
                var summary = Rows(customers).Cast<UIActivitySlipSummary>().Single();
                // Both slips belong to the customer: 2 + 3 = 5 units, and 2 × 100 + 3 × 50 = 350.
                Assert.Equal(("Harbour Cafe", 5m, 350m), (summary.CustomerName, summary.Units, summary.Amount));
                Press(customers, "Open");
                var bill = View(file, UIViewType.InvoiceSummaryList);
                WaitFor(() => Rows(bill).Count == 2);
                var billGrid = bill.Controls.OfType<DataGridView>().Single();
                // Each slip is billed in full, 200 for 2 units and 150 for 3, so nothing is left
                // to bill.
                Type(billGrid, 0, "BillInDollar", "200");
                Type(billGrid, 0, "BillInUnits", "2");
                Type(billGrid, 1, "BillInDollar", "150");
                Type(billGrid, 1, "BillInUnits", "3");
                Press(bill, "Prepare Invoice");
                // Prepare Invoice opens a sale invoice screen, which must be recorded for the
                // billing to be stored.
                Press(View(file, UIViewType.SaleInvoiceView), "Record");
                file.Reopen();

                // The billing is stored as one transaction with one line per slip.
                Assert.Equal(new[] { 200m, 150m }, Database(file).Table<ActivitySlipTransaction>().Single().TransactionLines.Select(l => l.Amount));
                customers = ScreenReachTests.FromScreensMenu(file, UIViewType.TimeBillingCustomersList);
                ScreenReachTests.Loaded(customers);
                // With nothing left unbilled, the customer drops out of the list.
                Assert.Empty(Rows(customers));
            }
        }

        [Fact]
        public void A_slip_shows_its_activitys_rate_and_the_stored_slip_is_listed_with_its_card_customer_and_activity()
        {
            using (var file = NewFile())
            {
                Database(file).Table<Card>().Add(new Card { Id = 3, Type = CardType.Employee, CardID = "E1", Name = "Provider" });
                // The activity is stored directly with rate 120, which the slip should copy.
                Database(file).Table<Activity>().Add(new Activity { Id = 1, Identifier = "CONSULT", Name = "consult", Rate = 120m });
                Database(file).Save();
                Press(FromCommandCentre(file, CommandCentreTabType.TimeBilling, UIViewType.ActivityLog), "New");
                var slip = View(file, UIViewType.ActivitySlip);
                Choose(Choice(slip, "Card"), "Provider");
                Choose(Choice(slip, "Customer"), "Harbour Cafe");
                Choose(Choice(slip, "Activity"), "CONSULT");
                // Choosing the activity fills in the slip's rate field.
                Assert.Equal(120m, decimal.Parse(ViewFieldsTests.Field(slip, null, "Rate").Text));
                ViewFieldsTests.Field(slip, null, "Unit Count").Text = "2";
                Press(slip, "Record");
                file.Reopen();

                var slips = ScreenReachTests.FromScreensMenu(file, UIViewType.MultipleActivitySlipList);
                ScreenReachTests.Loaded(slips);
                Choose(Choice(slips, "Card"), "Provider");
                WaitFor(() => Rows(slips).Count == 1);
                var row = slips.Controls.OfType<DataGridView>().Single().Rows[0];
                // Each cell's formatted text must contain the expected card, customer or activity
                // name. The as cast yields null for a non-string value, and Contains then fails.
                Assert.All(new[] { ("Card", "Provider"), ("Customer", "Harbour Cafe"), ("Activity", "CONSULT") }, c => Assert.Contains(c.Item2, row.Cells[c.Item1].FormattedValue as string));
            }
        }

        [Fact]
        public void A_spend_money_line_charged_to_a_job_is_reimbursed_on_a_sale_to_the_jobs_customer()
        {
            using (var file = NewFile())
            {
                // The job belongs to the customer and is marked reimbursable, so its expenses can
                // be billed on to that customer.
                Database(file).Table<Job>().Add(new Job { Id = 1, Identifier = "J1", Name = "Fit-out", CustomerCardId = Customer, IsReimbursed = true });
                Database(file).Save();
                var spend = FromCommandCentre(file, CommandCentreTabType.Banking, UIViewType.SpendMoney);
                Choose(Choice(spend, "Account"), "Cheque Account");
                // The paid amount of 80 matches the single line's 80.
                ViewFieldsTests.Field(spend, null, "Paid Amount").Text = "80";
                Press(spend, "Add Line");
                var lines = spend.Controls.OfType<DataGridView>().Single();
                Pick(lines, 0, "Account", "Rent");
                Type(lines, 0, "Amount", "80");
                Pick(lines, 0, "Job", "J1");
                Press(spend, "Record");
                file.Reopen();
                // After reopening, the stored payment line carries the job's id, 1.
                Assert.Equal(1, Database(file).Table<CashPayment>().Single().Lines.Cast<CashPaymentLine>().Single().JobId);

                // The Command Centre button is named SaleInvoice, but the form it opens is a
                // SaleInvoiceView.
                FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.SaleInvoice);
                var sale = View(file, UIViewType.SaleInvoiceView);
                Choose(Choice(sale, "Card"), "Harbour Cafe");
                // Reimburse lists the customer's job expenses that can be billed, and the spend
                // money line is its one row.
                Press(sale, "Reimburse");
                var reimburse = View(file, UIViewType.CustomerReimburse);
                WaitFor(() => Rows(reimburse).Count == 1);
                // Ticking the row and then closing the screen hands the expense to the sale.
                reimburse.Controls.OfType<DataGridView>().Single().Rows[0].Cells["Checked"].Value = true;
                reimburse.Close();
                Press(sale, "Record");
                file.Reopen();
                // Recording the sale marks the payment line as reimbursed, and the sale carries
                // its 80.
                Assert.True(Database(file).Table<CashPayment>().Single().Lines.Cast<CashPaymentLine>().Single().IsReimbursed);
                Assert.Equal(80m, Database(file).Table<SaleEvent>().Single().Lines.Sum(l => l.Amount));
            }
        }

        [Fact]
        public void Two_invoices_ticked_on_the_print_invoices_e_mail_tab_are_sent_into_the_outbox_with_their_form()
        {
            using (var file = NewFile())
            {
                // An e-mail address on the customer's Addresses[1] gives the invoices somewhere to
                // be sent.
                Database(file).Table<Card>().Single(c => c.Id == Customer).Addresses[1] = new Address { Email = "accounts@harbourcafe.example" };
                Database(file).Save();
                // Two sales, of 70 and 90, are both then set to be delivered by e-mail.
                var invoices = new[] { Sale(file, 70m), Sale(file, 90m) };
                foreach (var sale in Database(file).Table<SaleEvent>())
                {
                    sale.InvoiceDelivery = DocumentAction.Email;
                }
                Database(file).Save();

                var print = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintInvoices);
                var tabs = ViewFieldsTests.All(print).OfType<TabControl>().Single();
                // Tab index 1 is the e-mail tab, whose content is a nested GenericView.
                tabs.SelectedIndex = 1;
                var email = ViewFieldsTests.All(tabs.SelectedTab).OfType<GenericView>().Single();
                // With the Service sale type chosen, both sales are expected to appear as rows.
                Choose(Choice(email, "Sale Type"), "Service");
                WaitFor(() => Rows(email).Count == 2);
                // Rows are ticked through dynamic, which sets each bound item's Checked.
                foreach (dynamic row in Rows(email))
                {
                    row.Checked = true;
                }
                // The "e-mails sent" message is turned off for this file, as the user may, so no message box waits.
                UserSettingsStorageHelper.SetShowMessageSetting(MessageOptionType.EmailPrintPreview, email.Controller.Context.CompanyLicence.DataFileGuid.ToString());
                Press(email, "Send E-mail");
                file.Reopen();

                // Sent invoices are written as .eml files in the Company Outbox under the file's
                // folder.
                var sent = System.IO.Directory.GetFiles(System.IO.Path.Combine(file.Folder, "Company Outbox"), "*.eml");
                Assert.Equal(2, sent.Length);
                Assert.All(sent, m => Assert.Contains("Subject: Invoice", System.IO.File.ReadAllText(m)));
                // Sending sets each sale's delivery back to None.
                Assert.All(Database(file).Table<SaleEvent>(), s => Assert.Equal(DocumentAction.None, s.InvoiceDelivery));
            }
        }

        /// <summary>The card of that name opened from the card list.</summary>
        internal static GenericView OpenCard(OpenCompanyFile file, string name)
        {
            var cards = ScreenReachTests.FromScreensMenu(file, UIViewType.CardList);
            var grid = cards.Controls.OfType<DataGridView>().Single();
            // The card list may not have loaded yet, so the test waits for the named row. Single
            // then requires the name to be unique.
            WaitFor(() => grid.Rows.Cast<DataGridViewRow>().Any(r => ((UICard)r.DataBoundItem).Name == name));
            // CurrentCell is set to the row's first visible cell, because WinForms refuses an
            // invisible one. This makes the row the one that Open acts on.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => ((UICard)r.DataBoundItem).Name == name).Cells.Cast<DataGridViewCell>().First(c => c.Visible);
            Press(cards, "Open");
            return View(file, UIViewType.Card);
        }

        [Fact]
        public void A_customers_credit_limit_selling_details_and_job_and_a_suppliers_buying_details_are_set_from_their_cards_which_show_their_history()
        {
            using (var file = NewFile())
            {
                // Every message box is answered Yes, and its text is recorded in Messages.
                var alert = new PayRunTests.AnsweringAlert(m => DialogResult.Yes);
                file.Presenter.MessageBoxAlert = alert;
                var customer = OpenCard(file, "Harbour Cafe");
                Press(customer, "Credit Limit and Hold");
                // The part shows only the limit and hold it takes back, not a new customer's blank tax codes.
                Assert.DoesNotContain(ViewFieldsTests.All(View(file, UIViewType.CustomerCreditAndHold)).OfType<Label>(), l => l.Text == "Tax Code Id");
                ViewFieldsTests.Field(View(file, UIViewType.CustomerCreditAndHold), null, "Credit Limit").Text = "5000";
                // Recording the part hands the limit back to the open card, not yet to the
                // database.
                Press(View(file, UIViewType.CustomerCreditAndHold), "Record");
                // The limit handed back changed the card: closed, it asks to save it (and does).
                Press(customer, "Close");
                // Only one message was shown, the save prompt when the card was closed.
                Assert.Equal("Save the changes to this record?", alert.Messages.Single());
                customer = OpenCard(file, "Harbour Cafe");
                Press(customer, "Selling Details");
                // The part shows the card's selling details, not the whole card, and offers no deleting of the card.
                Assert.DoesNotContain(ViewFieldsTests.All(View(file, UIViewType.CardSellingDetails)).OfType<Label>(), l => l.Text == "Card ID");
                Assert.DoesNotContain(Buttons(View(file, UIViewType.CardSellingDetails)), b => b.Text == "Delete");
                ViewFieldsTests.Field(View(file, UIViewType.CardSellingDetails), null, "Memo").Text = "Deliver before nine";
                Press(View(file, UIViewType.CardSellingDetails), "Record");
                Press(customer, "Jobs");
                Press(View(file, UIViewType.CardJob), "New");
                var job = View(file, UIViewType.Job);
                ViewFieldsTests.Field(job, null, "Identifier").Text = "FIT";
                ViewFieldsTests.Field(job, null, "Name").Text = "Fit-out";
                Press(job, "Record");
                // The new job appears in the card's job list.
                Assert.Contains(Rows(View(file, UIViewType.CardJob)).Cast<UICardJob>(), j => j.Identifier == "FIT");
                Press(customer, "History");
                Assert.Equal("Harbour Cafe", ((UICard)View(file, UIViewType.CustomerHistory).DataRecord).Name);
                // Recording the card stores the selling details and the job that were set through
                // its parts.
                Press(customer, "Record");

                var supplier = OpenCard(file, "Dockside Supplies");
                Press(supplier, "Buying Details");
                ViewFieldsTests.Field(View(file, UIViewType.CardBuyingDetails), null, "Memo").Text = "Net 30";
                Press(View(file, UIViewType.CardBuyingDetails), "Record");
                Press(supplier, "History");
                Assert.Equal("Dockside Supplies", ((UICard)View(file, UIViewType.SupplierHistory).DataRecord).Name);
                file.Reopen();

                var cards = Database(file).Table<Card>();
                Assert.Equal((5000m, "Deliver before nine"), (cards.Single(c => c.Id == Customer).SellingDetails.CreditLimit, cards.Single(c => c.Id == Customer).SellingDetails.Memo));
                Assert.Equal("Net 30", cards.Single(c => c.Id == Supplier).BuyingDetails.Memo);
                // The job made from the card is linked to that customer.
                Assert.Equal(Customer, Database(file).Table<Job>().Single(j => j.Identifier == "FIT").CustomerCardId);
            }
        }

        [Fact]
        public void Selling_buying_and_payment_details_changed_and_closed_unrecorded_make_their_card_ask_on_closing_yes_keeping_them_no_dropping_them()
        {
            using (var file = NewFile())
            {
                Database(file).Table<Card>().Add(new Card { Id = 3, Type = CardType.Employee, CardID = "E1", Name = "Ann Hour", IsIndividual = true });
                Database(file).Save();
                // Answers are given in order, and a fifth message would make Dequeue throw on the
                // empty queue.
                var answers = new System.Collections.Generic.Queue<DialogResult>(new[] { DialogResult.Cancel, DialogResult.Yes, DialogResult.No, DialogResult.Yes });
                var alert = new PayRunTests.AnsweringAlert(m => answers.Dequeue());
                file.Presenter.MessageBoxAlert = alert;
                // Each part is closed unrecorded, then its card: the customer's answered Cancel (it stays open) then Yes, the supplier's No, the employee's Yes.
                foreach (var (name, parts) in new[]
                {
                    ("Harbour Cafe", new[] { ("Selling Details", UIViewType.CardSellingDetails, new[] { ("Memo", "Side door only") }), ("Payment Details", UIViewType.CardPaymentDetailsCustomer, new[] { ("Notes", "Cheque on delivery") }) }),
                    ("Dockside Supplies", new[] { ("Buying Details", UIViewType.CardBuyingDetails, new[] { ("Memo", "Net 30") }) }),
                    ("Ann Hour", new[] { ("Payment Details", UIViewType.CardPaymentDetailsEmployee, new[] { ("Bank Number", "062-001"), ("Account Number", "12345678") }) }),
                })
                {
                    var card = OpenCard(file, name);
                    foreach (var (button, viewType, fields) in parts)
                    {
                        Press(card, button);
                        var part = View(file, viewType);
                        // The employee's payment details need Electronic chosen first, and their
                        // bank fields are found under the Bank Account1 group.
                        var employee = viewType == UIViewType.CardPaymentDetailsEmployee;
                        if (employee)
                        {
                            LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(part, null, "Payment Method"), "Electronic");
                        }
                        foreach (var (field, text) in fields)
                        {
                            ViewFieldsTests.Field(part, employee ? "Bank Account1" : null, field).Text = text;
                        }
                        Press(part, "Close");
                    }
                    Press(card, "Close");
                    // The customer card's first answer was Cancel, so the card stays open and is
                    // closed again to receive the Yes.
                    if (name == "Harbour Cafe")
                    {
                        Assert.False(card.IsDisposed);
                        Press(card, "Close");
                    }
                    Assert.True(card.IsDisposed);
                }
                // A part opened and closed unchanged leaves its card unchanged.
                var supplier = OpenCard(file, "Dockside Supplies");
                Press(supplier, "Buying Details");
                Press(View(file, UIViewType.CardBuyingDetails), "Close");
                Press(supplier, "Close");
                // Only the four closings of changed cards asked to save. The unchanged supplier
                // card asked nothing.
                Assert.Equal(Enumerable.Repeat("Save the changes to this record?", 4), alert.Messages);
                file.Reopen();

                var cards = Database(file).Table<Card>();
                Assert.Equal(("Side door only", "Cheque on delivery"), (cards.Single(c => c.Id == Customer).SellingDetails.Memo, cards.Single(c => c.Id == Customer).PaymentDetails.Notes));
                // The supplier's answer was No, so its memo was not stored.
                Assert.Null(cards.Single(c => c.Id == Supplier).BuyingDetails.Memo);
                var account = cards.Single(c => c.Id == 3).PayAllocations[1].BankingDetails;
                // Electronic is stored as DebitTransfer, and the bank numbers land in the banking
                // details of PayAllocations[1].
                Assert.Equal((PayMethod.DebitTransfer, "062-001", "12345678"), (cards.Single(c => c.Id == 3).PaymentMethod, account.BankNumber, account.AccountNumber));
            }
        }

        [Fact]
        public void A_credit_limit_and_hold_saved_as_their_part_closes_are_kept_on_the_card_and_dropped_when_not_saved()
        {
            using (var file = NewFile())
            {
                // Typed, the part is closed and then the card, each answered Yes; then typed again, the part's answer No.
                foreach (var (answer, limit, onHold) in new[] { (DialogResult.Yes, "1500", true), (DialogResult.No, "900", false) })
                {
                    // Every message in a round gets that round's answer.
                    file.Presenter.MessageBoxAlert = new PayRunTests.AnsweringAlert(m => answer);
                    var customer = OpenCard(file, "Harbour Cafe");
                    Press(customer, "Credit Limit and Hold");
                    var part = View(file, UIViewType.CustomerCreditAndHold);
                    ViewFieldsTests.Field(part, null, "Credit Limit").Text = limit;
                    ((CheckBox)ViewFieldsTests.Field(part, null, "Is On Hold")).Checked = onHold;
                    Press(part, "Close");
                    Press(customer, "Close");
                }
                file.Reopen();

                var details = Database(file).Table<Card>().Single(c => c.Id == Customer).SellingDetails;
                // The first round's Yes kept 1500 and the hold. The second round's No dropped 900
                // and the cleared hold.
                Assert.Equal((1500m, true), (details.CreditLimit, details.IsOnHold));
            }
        }

        [Fact]
        public void The_sales_registers_list_type_lists_its_own_kind_as_soon_as_chosen_and_returns_only_the_open_credits()
        {
            using (var file = NewFile())
            {
                // An invoice of 50 and a sale of -30, which the register treats as a credit, are
                // added along with a quote.
                var invoice = Sale(file, 50m);
                var credit = Sale(file, -30m);
                Database(file).Table<SaleQuote>().Add(new SaleQuote { Id = 1, CardId = Customer, DateOccurred = DateTime.Today });
                Database(file).Save();

                file.Presenter.ShowUIView(UIViewType.SalesRegister, EntityInfo.Empty);
                var register = View(file, UIViewType.SalesRegister);
                // With no list type chosen yet, the register lists all three records.
                WaitFor(() => Rows(register).Count == 3);
                // Choosing Returns lists only the credit.
                Choice(register, "List Type").SelectedItem = SalesRegisterTypes.Returns;
                WaitFor(() => Rows(register).Count == 1);
                Assert.Equal(new[] { credit }, Rows(register).Cast<IUISalesRegister>().Select(r => r.Id));
                Choice(register, "List Type").SelectedItem = SalesRegisterTypes.Quotes;
                // Waiting until every row is a quote keeps the test from reading the list while
                // the earlier kind is still shown.
                WaitFor(() => Rows(register).Cast<IUISalesRegister>().All(r => r.SaleType == "Quote"));
                Assert.Equal("Quote", Rows(register).Cast<IUISalesRegister>().Single().SaleType);
                Choice(register, "List Type").SelectedItem = SalesRegisterTypes.OpenInvoices;
                WaitFor(() => Rows(register).Count == 2);
                // Open invoices lists both the invoice and the open credit, sorted by id for the
                // comparison.
                Assert.Equal(new[] { invoice, credit }, Rows(register).Cast<IUISalesRegister>().Select(r => r.Id).OrderBy(i => i));
            }
        }
    }
}
