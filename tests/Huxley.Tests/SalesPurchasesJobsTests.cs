/*
 * Drives the sales and purchases screens of a new company file as a user would: it sets controller
 * records, grid cells and field text, presses named buttons, and then reopens the file to check
 * what was stored. The stored results it checks are quotes, invoices, orders, bills, payments,
 * refunds, reversals, and the e-mails and PDFs the print screens write into the file's folder.
 * Private helpers build the common starting points: a new sale or purchase with lines, a supplier
 * debit, a register row selected, and a recorded purchase. Balances both reads account balances
 * and checks that debits still equal credits. The helpers for opening screens, pressing buttons,
 * reading rows and waiting come from ViewJoinTests and the sibling test classes. Most tests reopen
 * the file before their decisive assertions, so what they check is the saved state.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Sales and purchases jobs run from their screens' buttons on a new company file, read back after reopening.</summary>
    [Collection("Company file")]
    public class SalesPurchasesJobsTests
    {
        /// <summary>
        /// Record ids the setups refer to. Income and Expense are the accounts that sale and
        /// purchase lines post to, Bank and Payables are accounts whose balances are read back,
        /// Supplier is card 1 and Widget is the item id. Several share a value because each indexes
        /// a different table.
        /// </summary>
        private const int Income = 2, Customer = 1, Widget = 1, Payables = 1, Expense = 2, Bank = 3, Supplier = 1;

        /// <summary>A sale of that kind opened new for the customer, with lines on the income account of those amounts.</summary>
        private static GenericView NewSale(OpenCompanyFile file, UIViewType viewType, params decimal[] amounts)
        {
            // Opening with EditMode.New has the presenter create a blank record. The call returns
            // nothing, so the view and its controller are then found by their view type.
            file.Presenter.ShowUIView(viewType, new EntityInfo(EditMode.New));
            var view = View(file, viewType);
            var sale = (ISalesControllerBase)view.Controller;
            // The data record exists only some time after the view appears. Reading it before this
            // wait could give null, and the casts on the next lines would then fail.
            WaitFor(() => ((IControllerBusinessObject)sale).GetDataRecord() != null);
            var record = (IUIEnterSales)((IControllerBusinessObject)sale).GetDataRecord();
            // The lookup from SaleEntryTests points at card 1. It is set before
            // SetDefaultValuesForCard so that call copies its defaults from the card just chosen;
            // called first, it would have no card to read.
            record.Card = SaleEntryTests.CustomerLookup(view.Controller.Context);
            sale.SetDefaultValuesForCard();
            foreach (var amount in amounts)
            {
                // AddNewLine returns a line already attached to the sale, so each amount adds one
                // line in the order given. With no amounts the sale has no lines at all, which the
                // back order test relies on.
                var line = (UIEnterSalesLine)sale.AddNewLine(EnterSalesLineTypes.Normal);
                line.Description = "Catering " + amount;
                // The account is set through reflection on the line's runtime type. It is resolved
                // in the file's context from the Income id, so every line posts to the same income
                // account.
                line.GetType().GetProperty("Account").SetValue(line, SaleEntryTests.Reference<UIAccount, IAccount>(file.Context(), Income));
                // For amounts 120 and 80 the sale ends up with two lines whose amounts total 200.
                line.Amount = amount;
            }
            return view;
        }

        /// <summary>
        /// The presenter's active company file is cast to the test database. The cast throws
        /// InvalidCastException for any other kind of file, so every table read in these tests goes
        /// through this one object.
        /// </summary>
        private static CompanyFileDatabase Database(OpenCompanyFile file) => (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;

        /// <summary>Card 1 (the customer, or the supplier) is e-mailed at that address.</summary>
        private static void EmailedAt(OpenCompanyFile file, string address)
        {
            // Single requires exactly one card in the file, so this helper only serves while the
            // setup has made card 1 alone. It replaces address slot 1 with a new Address, so any
            // other values that address held are dropped.
            Database(file).Table<Card>().Single().Addresses[1] = new Address { Email = address };
            // Saved at once, so the address is in the file before any screen is opened or the file
            // is reopened.
            Database(file).Save();
        }

        /// <summary>Once the e-mail screen lists that many rows, each is ticked with that message and sent (the screen then listing so many, where given); answers what the outbox holds after reopening.</summary>
        private static string[] SendTicked(OpenCompanyFile file, GenericView email, int count, string message, int? listedAfter = null)
        {
            // The screen fills its grid after it opens. Rows are therefore ticked only once the
            // expected count is listed; ticking earlier could miss rows that were not yet bound.
            WaitFor(() => Rows(email).Count == count);
            // Rows are typed dynamically because the e-mail tabs passed in bind different row
            // types, each of which carries Checked and Message.
            foreach (dynamic row in Rows(email))
            {
                row.Checked = true;
                // With no message typed, the company's default message is sent.
                row.Message = message ?? row.Message;
            }
            // The "e-mails sent" message is turned off for this file, as the user may, so no message box waits.
            UserSettingsStorageHelper.SetShowMessageSetting(MessageOptionType.EmailPrintPreview, email.Controller.Context.CompanyLicence.DataFileGuid.ToString());
            // The press runs the send for the ticked rows. Each message ends up as an .eml file in
            // the file's Company Outbox folder, which is read back below.
            Press(email, "Send E-mail");
            // Checked straight after sending, before reopening, because the re-listing is the open
            // screen's own state. A null listedAfter skips the check; receipts pass 0 because a
            // sent receipt is no longer waiting.
            Assert.True(listedAfter == null || Rows(email).Count == listedAfter);
            // The file is reopened before returning, so callers that go on to read tables see the
            // reopened file rather than the screens' copies.
            file.Reopen();
            // Every .eml in the outbox is returned, including those from earlier sends in the same
            // test, so callers that count messages count them all. The receipts test relies on
            // this to find each receipt exactly once.
            return Directory.GetFiles(Path.Combine(file.Folder, "Company Outbox"), "*.eml").Select(File.ReadAllText).ToArray();
        }

        [Fact]
        public void A_quote_recorded_without_freight_keeps_its_lines_and_converted_from_the_register_becomes_an_invoice()
        {
            using (var file = new OpenCompanyFile())
            {
                // The sales setup supplies the income account, card 1 and the item that NewSale
                // and the item lines refer to by id.
                SaleEntryTests.Setup(file);
                file.Window.Show();
                // Record on a new quote with lines of 120 and 80 and no freight entered. The
                // stored quote keeps both amounts in the order they were added.
                Press(NewSale(file, UIViewType.SaleQuoteView, 120m, 80m), "Record");
                file.Reopen();
                // Single holds because exactly one quote has been recorded so far.
                Assert.Equal(new[] { 120m, 80m }, Database(file).Table<SaleQuote>().Single().Lines.Select(l => l.Amount));

                // EntityInfo.Empty opens the register on its default list, which holds only the
                // quote here, hence the Single on the next rows.
                file.Presenter.ShowUIView(UIViewType.SalesRegister, EntityInfo.Empty);
                var register = View(file, UIViewType.SalesRegister);
                WaitFor(() => Rows(register).Count > 0);
                var quote = Rows(register).Cast<IUISalesRegister>().Single();
                Assert.Equal("Quote", quote.SaleType);
                // Convert to Invoice acts on the register's row and opens a new invoice screen
                // filled from the quote. Its record loads afterwards, so the wait comes before the
                // line count.
                Press(register, "Convert to Invoice");
                var invoice = View(file, UIViewType.SaleInvoiceView);
                WaitFor(() => ((IControllerBusinessObject)invoice.Controller).GetDataRecord() != null);
                // Both quote lines are carried onto the invoice.
                Assert.Equal(2, ((EnterSalesInvoiceController)invoice.Controller).DataRecord.Lines.Count);
                Press(invoice, "Record");
                file.Reopen();

                // Converting makes one SaleEvent: 120 plus 80 gives the total of 200 over its two
                // lines.
                var sale = Database(file).Table<SaleEvent>().Single();
                Assert.Equal(200m, sale.TotalAmount);
                Assert.Equal(2, sale.Lines.Count);
                // Opened again by its id in edit mode, the recorded invoice must still show both
                // lines before freight is added.
                var reopened = file.Open<EnterSalesInvoiceController>(UIViewType.SaleInvoiceView, new EntityInfo(null, sale.Id, EditMode.Edit));
                WaitFor(() => reopened.GetDataRecord() != null);
                Assert.Equal(2, reopened.DataRecord.Lines.Count);
                // Freight of 15 is set on the reopened invoice's record, with the lines left as
                // they are.
                reopened.DataRecord.Freight = 15m;
                // The view is looked up again by its type, because Open returns only the
                // controller.
                Press(View(file, UIViewType.SaleInvoiceView), "Record");
                file.Reopen();
                // Lines of 200 plus freight of 15 give 215, so freight added on an edit is counted
                // in the total and the lines are kept.
                Assert.Equal(215m, Database(file).Table<SaleEvent>().Single().TotalAmount);
            }
        }

        [Fact]
        public void Items_sold_beyond_what_is_on_hand_are_back_ordered_from_the_invoices_back_order_screen()
        {
            using (var file = new OpenCompanyFile())
            {
                SaleEntryTests.Setup(file);
                file.Window.Show();
                // A new invoice with no lines, so the first Back Order below has nothing to act
                // on.
                var view = NewSale(file, UIViewType.SaleInvoiceView);
                var invoice = (EnterSalesInvoiceController)view.Controller;
                // The initialising flag is cleared before SetLayoutType, so the switch to the item
                // layout is taken as a real change of layout; item lines need that layout.
                invoice.IsInitialisingLayout = false;
                invoice.SetLayoutType(LayoutType.Item, false);
                // With no lines at all, Back Order is refused with this exact message, checked
                // before any line exists.
                Assert.Equal("No item on the invoice is short.", Assert.Throws<InvalidOperationException>(() => Press(view, "Back Order")).Message);
                // Two lines of the Widget item, of 8 and then 4 units. The results below show that
                // the 12 units exceed what is on hand by 2: the second line is cut to 2 and 2 are
                // back ordered.
                foreach (var count in new[] { 8m, 4m })
                {
                    var line = (UISaleEventItemLine)invoice.AddNewLine(EnterSalesLineTypes.Normal);
                    line.ItemId = Widget;
                    line.UnitCount = count;
                }
                // A local file offers no payment schedule: the controller says none is available.
                Assert.DoesNotContain(Buttons(view), b => b.Text == "Payment Schedule");

                // Back Order opens the back order list for the shortfall, whose single row holds
                // 2, the units beyond what is on hand.
                Press(view, "Back Order");
                var backOrders = View(file, UIViewType.BackOrderList);
                Assert.Equal(2m, Rows(backOrders).Cast<UIBackOrderList>().Single().Quantity);
                // The list is closed so that the invoice screen is the one acted on next.
                backOrders.Close();
                // The 8 stays and the 4 becomes 2: only the last line is reduced, by the amount
                // back ordered.
                Assert.Equal(new[] { 8m, 2m }, invoice.DataRecord.Lines.Cast<UISaleEventItemLine>().Select(l => l.UnitCount));
                Press(view, "Record");
                file.Reopen();

                // The back order is stored as a pending sale order of one line for the 2 units,
                // while the invoice total of 550 covers the 10 units left on it.
                var order = Database(file).Table<SaleOrder>().Single();
                Assert.Equal(SaleOrderStatus.Pending, order.Status);
                Assert.Equal(2m, order.Lines.Single().Quantity);
                Assert.Equal(550m, Database(file).Table<SaleEvent>().Single().TotalAmount);
            }
        }

        [Fact]
        public void A_bill_payment_applied_on_its_lines_grid_pays_the_supplier_off_and_is_refused_over_the_amount_owed()
        {
            using (var file = new OpenCompanyFile())
            {
                PurchaseEntryTests.Setup(file);
                // FailingAlert stands in for the message box. An alert raised by the screen ends
                // the press with an exception rather than waiting on a dialog, and that is how the
                // refused Record below is asserted.
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                // Two bills of 60 and 40, dated two days and one day back. The grid lists them
                // oldest first, as the 60, 40 order asserted below shows.
                var bills = new[] { PurchaseEntryTests.Bill(file.Context(), 60m, DateTime.Today.AddDays(-2)), PurchaseEntryTests.Bill(file.Context(), 40m, DateTime.Today.AddDays(-1)) };
                file.Window.Show();
                file.Presenter.ShowUIView(UIViewType.PayBill, new EntityInfo(null, null, EditMode.New));
                var view = View(file, UIViewType.PayBill);
                var payment = (PayBillController)view.Controller;
                WaitFor(() => payment.IsDataRecordLoaded);
                // BuildLookup makes a card lookup for the Supplier id, and choosing the card fills
                // the lines grid with that supplier's open bills.
                payment.DataRecord.Card = payment.DataRecord.BuildLookup<UICardLookup, ICardLookup>(Supplier);
                // The bank account is set by id on the business object itself rather than through
                // a lookup.
                payment.DataRecord.BusinessObject.AccountId = Bank;
                payment.DataRecord.AmountPaid = 100m;
                var grid = view.Controls.OfType<DataGridView>().Single();
                // TotalOwed matches the two bills, so row 0 is the 60 bill and row 1 the 40 bill
                // for the applications below.
                Assert.Equal(new decimal?[] { 60m, 40m }, Rows(view).Cast<IUIPayBillEventLine>().Select(l => l.TotalOwed));

                // 100 applied to a bill owing 60 is more than it owes, so Record is refused.
                grid.Rows[0].Cells["AppliedAmount"].Value = 100m;
                Assert.Throws<InvalidOperationException>(() => Press(view, "Record"));
                // Applying 60 and 40 clears both bills exactly and uses the whole 100 paid.
                grid.Rows[0].Cells["AppliedAmount"].Value = 60m;
                grid.Rows[1].Cells["AppliedAmount"].Value = 40m;
                Press(view, "Record");
                file.Reopen();

                // After reopening, both bills owe nothing.
                Assert.All(bills, id => Assert.Equal(0m, Database(file).Table<PurchaseEvent>().Single(b => b.Id == id).BalanceDue));
                // The bank falls by the 100 paid. Payables was credited 100 by the two bills and
                // debited 100 by the payment, so it is back to 0.
                Assert.Equal(-100m, Database(file).Table<Account>().Single(a => a.Id == Bank).CurrentBalance);
                Assert.Equal(0m, Database(file).Table<Account>().Single(a => a.Id == Payables).CurrentBalance);
            }
        }

        [Fact]
        public void A_new_purchase_quote_takes_lines_from_add_line_and_is_kept_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                // The purchases setup: accounts, card 1, the Bank pay-from setting, FailingAlert
                // and the shown window.
                PurchasesSetup(file);
                // A new purchase quote whose lines of 30 and 45 are added through Add Line on the
                // expense account.
                var view = NewPurchase(file, UIViewType.Purchases_EnterNewQuote, 30m, 45m);
                var quote = (EnterPurchasesQuoteController)view.Controller;
                // With the card cleared, Record is refused, and FailingAlert turns the refusal
                // into an exception.
                quote.DataRecord.Card = null;
                Assert.Throws<InvalidOperationException>(() => Press(view, "Record"));
                // CustomerLookup gives card 1, which in the purchases setup is the supplier, so
                // the stored CardId equals Supplier.
                quote.DataRecord.Card = SaleEntryTests.CustomerLookup(quote.Context);
                Press(view, "Record");
                file.Reopen();

                var stored = Database(file).Table<PurchaseQuote>().Single();
                Assert.Equal(Supplier, stored.CardId);
                // The quote keeps both line amounts in the order added.
                Assert.Equal(new[] { 30m, 45m }, stored.Lines.Select(l => l.Amount));
                // Made an order, it takes a line on the order's plain layout.
                var quoted = file.Open<PurchaseBillController>(UIViewType.PurchaseRegister).GetQuote(stored.Id);
                // GetQuote on the register's controller reads the stored quote back by its id. The
                // new order is opened with that id, the ChangeQuoteToOrder load action and the
                // quote itself.
                file.Presenter.ShowUIView(UIViewType.PurchaseOrder, new EntityInfo(null, null, EditMode.New, EnterPurchasesFormType.Order, stored.Id, null, PurchaseRegisterLoadAction.ChangeQuoteToOrder, quoted));
                var order = View(file, UIViewType.PurchaseOrder);
                WaitFor(() => ((IControllerBusinessObject)order.Controller).GetDataRecord() != null);
                // The order starts with the quote's two lines, so one Add Line gives 3 rows.
                Press(order, "Add Line");
                Assert.Equal(3, Rows(order).Count);
            }
        }

        [Fact]
        public void Invoices_to_be_e_mailed_are_sent_from_the_e_mail_screen_into_the_outbox_of_a_local_file()
        {
            using (var file = new OpenCompanyFile())
            {
                SaleEntryTests.Setup(file);
                // Card 1 gets the address that the sent invoices must go to.
                EmailedAt(file, "accounts@harbourcafe.example");
                file.Window.Show();
                // Two invoices of 70 and 90, each marked to be e-mailed before Record so both wait
                // on the e-mail screen.
                foreach (var amount in new[] { 70m, 90m })
                {
                    var sale = NewSale(file, UIViewType.SaleInvoiceView, amount);
                    ((EnterSalesInvoiceController)sale.Controller).DataRecord.DeliveryStatus = UIDocumentAction.Email;
                    // Each invoice is recorded from its own new screen.
                    Press(sale, "Record");
                }

                file.Presenter.ShowUIView(UIViewType.PrintInvoicesEmail, EntityInfo.Empty);
                // The e-mail screen's filter is then set to service invoices; the count of 2 below
                // requires both invoices to be listed under it.
                var email = View(file, UIViewType.PrintInvoicesEmail);
                ((PrintInvoicesEmailController)email.Controller).PrintStatementsFilter.SalesTypesDetailed = SalesTypesDetailed.ServiceInvoice;

                // A null message keeps each row's default message, and the outbox then holds
                // exactly the two messages.
                Assert.Equal(2, SendTicked(file, email, 2, null).Length);
                // Sending clears every invoice's delivery mark, so none waits to be e-mailed
                // again.
                Assert.All(Database(file).Table<SaleEvent>(), s => Assert.Equal(DocumentAction.None, s.InvoiceDelivery));
            }
        }

        [Fact]
        public void The_statements_of_the_customers_owing_are_e_mailed_from_the_print_statements_e_mail_tab_into_the_outbox_of_a_local_file()
        {
            using (var file = new OpenCompanyFile())
            {
                SaleEntryTests.Setup(file);
                EmailedAt(file, "accounts@harbourcafe.example");
                // A second customer with its own address is added straight to the table, in slot 1
                // of Addresses, the slot EmailedAt uses.
                Database(file).Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C2", Name = "Quay Bakery", Addresses = { [1] = new Address { Email = "orders@quaybakery.example" } } });
                Database(file).Save();
                file.Window.Show();
                // Card 1 owes 100 from this invoice of 70 and 30.
                Press(NewSale(file, UIViewType.SaleInvoiceView, 70m, 30m), "Record");
                // The second customer's sale is inserted through the sale service rather than a
                // screen, owing 40 on the income account.
                var sales = file.Context().CreateService<ISaleEventService>();
                var owed = (SaleEvent)sales.GetNewItem();
                owed.CardId = 2;
                owed.Lines.Add(new SaleLine { Description = "Bread", Amount = 40m, AccountId = Income });
                sales.InsertItem(owed, out _);

                // Neither tab keeps the kind of its copy of the other's filter (none) for the other to start on: the e-mail tab
                // lists the customers owing, and the screen opened again starts its print tab on brief statements.
                var print = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintStatements);
                // Both customers owe, so the e-mail tab waits for two rows. The screen is then
                // closed and opened again to see which kind its print tab starts on.
                WaitFor(() => Rows(SalesPurchasesReachTests.Tab(print, "Print Statements Email")).Count == 2);
                print.Close();
                print = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintStatements);
                var printing = (PrintStatementsPrintingController)SalesPurchasesReachTests.Tab(print, "Print Statements Printing").Controller;
                // The print tab starts on Brief even though the e-mail tab was showing customers.
                Assert.Equal(StatementTypeFilter.Brief, printing.PrintStatementsFilter.StatementType);
                // The two statements go to the two addresses. Each carries the default message
                // asserted below, because null keeps it.
                var sent = SendTicked(file, SalesPurchasesReachTests.Tab(print, "Print Statements Email"), 2, null);
                Assert.Equal(2, sent.Length);
                Assert.Contains(sent, m => m.Contains("accounts@harbourcafe.example"));
                Assert.Contains(sent, m => m.Contains("orders@quaybakery.example"));
                Assert.All(sent, m => Assert.Contains("Please find your statement attached.", m));
            }
        }

        [Fact]
        public void Print_statements_advanced_filters_record_a_card_and_kind_on_either_tab_and_closed_unrecorded_leave_the_tab_as_it_was()
        {
            // NewFile gives a company file with its standard accounts; the income account for the
            // lines below is found among them by type.
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // Every message box is answered No and recorded. The two save prompts asserted at
                // the end come from closing each tab's filters without recording.
                var alert = new PayRunTests.AnsweringAlert(m => DialogResult.No);
                file.Presenter.MessageBoxAlert = alert;
                var sales = file.Context().CreateService<ISaleEventService>();
                // Two customers, each owing 40, dated 60 days back and due 30 days back. Both are
                // therefore overdue and are listed under either tab's default.
                foreach (var (id, name) in new[] { (1, "Harbour Cafe"), (2, "Quay Bakery") })
                {
                    Database(file).Table<Card>().Add(new Card { Id = id, Type = CardType.Customer, CardID = "C" + id, Name = name, Addresses = { [1] = new Address { Email = "accounts@c" + id + ".example" } } });
                    var owed = (SaleEvent)sales.GetNewItem();
                    owed.CardId = id;
                    owed.DateOccurred = DateTime.Today.AddDays(-60);
                    owed.DueDate = DateTime.Today.AddDays(-30);
                    // The line posts to the first income account that is not a header.
                    owed.Lines.Add(new SaleLine { Description = "Bread", Amount = 40m, AccountId = Database(file).Table<Account>().First(a => a.AccountType == AccountType.Income && !a.IsHeader).Id });
                    sales.InsertItem(owed, out _);
                }

                var print = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintStatements);
                // For each tab: its text, the kind recorded, and the kinds its filters offer,
                // space-joined. The print tab offers Brief and OverDue, the e-mail tab Customers
                // and Suppliers.
                foreach (var (text, kind, offered) in new[] { ("Print Statements Printing", "OverDue", "Brief OverDue"), ("Print Statements Email", "Customers", "Customers Suppliers") })
                {
                    var tab = SalesPurchasesReachTests.Tab(print, text);
                    // Both customers are listed before any filter is recorded.
                    WaitFor(() => Rows(tab).Count == 2);
                    Press(tab, "Advanced Filters");
                    var filters = View(file, UIViewType.PrintStatementsAdvancedFilters);
                    // Only the kinds the tab has a form for are offered.
                    Assert.Equal(offered, string.Join(" ", ((ComboBox)ViewFieldsTests.Field(filters, null, "Statement Type")).Items.Cast<object>()));
                    // The statement kind is picked by its text in the combo box.
                    FindAndAgedOpenTests.Pick(filters, "Statement Type", kind);
                    // Card 1 is picked by its list text, and Record then narrows the tab to that
                    // customer.
                    NewRecordKindsTests.Choose(filters, "Card", "C1  Harbour Cafe");
                    Press(filters, "Record");
                    // True only when the tab lists exactly one row and that row's payee is the
                    // name given.
                    Func<string, bool> lists = name => Rows(tab).Count == 1 && ((dynamic)Rows(tab)[0]).Payee == name;
                    // After Record the tab lists the first customer alone.
                    WaitFor(() => lists("Harbour Cafe"));
                    // Another card chosen, then closed with No to saving it: the tab lists what was recorded.
                    Press(tab, "Advanced Filters");
                    // The dialog is found again by type, since the first one closed on Record.
                    filters = View(file, UIViewType.PrintStatementsAdvancedFilters);
                    NewRecordKindsTests.Choose(filters, "Card", "C2  Quay Bakery");
                    // The tab follows the card chosen in the open dialog before anything is
                    // recorded, here listing the second customer.
                    WaitFor(() => lists("Quay Bakery"));
                    // Closing answers the save question No, and the tab goes back to the first
                    // customer it had recorded.
                    filters.Close();
                    WaitFor(() => lists("Harbour Cafe"));
                    // The tab itself is still open after the dialog closed.
                    Assert.True(lists("Harbour Cafe") && !tab.IsDisposed);
                }
                var printing = SalesPurchasesReachTests.Tab(print, "Print Statements Printing");
                ((dynamic)Rows(printing)[0]).Checked = true;
                // The print tab, recorded as OverDue for card 1, lists one row, which was ticked
                // on the line above and is printed here.
                Press(printing, "Print");

                // The e-mail tab, recorded as Customers for card 1, sends a single statement to
                // that customer's address.
                var sent = SendTicked(file, SalesPurchasesReachTests.Tab(print, "Print Statements Email"), 1, null);
                Assert.Contains("accounts@c1.example", Assert.Single(sent));
                var printed = Assert.Single(Directory.GetFiles(Path.Combine(file.Folder, "Company Printed"), "*.pdf"));
                // The printed file's name starts with the form of the OverDue kind.
                Assert.StartsWith("Plain PrintOverDueStatements", Path.GetFileName(printed));
                // The PDF's text holds this marker, read as plain text from the file.
                Assert.Contains("Record 1", File.ReadAllText(printed));
                // One save prompt for each tab's unrecorded close, two in all.
                Assert.Equal(new[] { "Save the changes to this record?", "Save the changes to this record?" }, alert.Messages);
            }
        }

        [Fact]
        public void Print_statements_e_mail_tab_recorded_for_suppliers_lists_a_supplier_owed_and_e_mails_its_statement()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // A single supplier card with an e-mail address, and no customers in the file.
                Database(file).Table<Card>().Add(new Card { Id = 1, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies", Addresses = { [1] = new Address { Email = "accounts@dockside.example" } } });
                var bills = file.Context().CreateService<IIntPurchaseEventService>();
                var bill = (PurchaseEvent)bills.GetNewItem();
                bill.CardId = 1;
                bill.Lines.Add(new PurchaseLine { Description = "Freight in", Amount = 75m, AccountId = Database(file).Table<Account>().First(a => a.AccountType == AccountType.Expense && !a.IsHeader).Id });
                // The supplier owes 75 on a bill inserted through the purchase service on the
                // first non-header expense account.
                bills.InsertItem(bill);

                var email = SalesPurchasesReachTests.Tab(ScreenReachTests.FromScreensMenu(file, UIViewType.PrintStatements), "Print Statements Email");
                // Recording Suppliers on the e-mail tab switches its list from customers owing to
                // suppliers owed.
                Press(email, "Advanced Filters");
                var filters = View(file, UIViewType.PrintStatementsAdvancedFilters);
                FindAndAgedOpenTests.Pick(filters, "Statement Type", "Suppliers");
                Press(filters, "Record");
                WaitFor(() => Rows(email).Count == 1);
                // The one row is the supplier, with its 75 owed.
                Assert.Equal(("Dockside Supplies", 75m), ((string)((dynamic)Rows(email)[0]).Payee, (decimal)((dynamic)Rows(email)[0]).BalanceDue));
                // Its statement is the only message sent, to its address.
                Assert.Contains("accounts@dockside.example", Assert.Single(SendTicked(file, email, 1, null)));
            }
        }

        [Fact]
        public void Print_purchases_and_invoices_advanced_filters_record_a_kind_they_have_a_form_for_on_either_tab_and_the_list_follows_it_and_is_e_mailed()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // Signed in as Administrator with an empty password before anything is recorded;
                // the forms chosen are later read from UserPropertyString.
                StartUsersJobsTests.SignIn(file, "Administrator", "");
                var database = Database(file);
                // Supplier 1 and customer 2, the latter with an e-mail address, hold every
                // document below.
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Supplier, CardID = "S1", Name = "Flour Mill" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe", Addresses = { [1] = new Address { Email = "accounts@harbourcafe.example" } } });
                // Three purchase orders: O1 and O3 marked Print, and O2 marked Email with a Widget
                // line of 20. O3 is due yesterday, which makes it the one listed as behind.
                database.Table<PurchaseOrder>().Add(new PurchaseOrder { Id = 1, CardId = 1, PurchaseNumber = "O1", DateOccurred = DateTime.Today, DueDate = DateTime.Today, DocumentAction = DocumentAction.Print });
                database.Table<PurchaseOrder>().Add(new PurchaseOrder { Id = 2, CardId = 1, PurchaseNumber = "O2", DateOccurred = DateTime.Today, DueDate = DateTime.Today, DocumentAction = DocumentAction.Email, Lines = { new PurchaseLine { Id = 1, ItemId = Widget, Description = "Flour", Amount = 20m } } });
                database.Table<PurchaseOrder>().Add(new PurchaseOrder { Id = 3, CardId = 1, PurchaseNumber = "O3", DateOccurred = DateTime.Today, DueDate = DateTime.Today.AddDays(-1), DocumentAction = DocumentAction.Print });
                // A bill, B2, of 30 marked Email, listed with O2 on the purchases e-mail tab.
                database.Table<PurchaseEvent>().Add(new PurchaseEvent { Id = 2, CardId = 1, PurchaseNumber = "B2", DateOccurred = DateTime.Today, TotalAmount = 30m, DocumentAction = DocumentAction.Email });
                // Sales: quotes Q1 and Q2 (Q2 to be e-mailed), invoices I1 and I3 to be e-mailed
                // (I3 on the item layout), and I2 with no delivery set.
                database.Table<SaleQuote>().Add(new SaleQuote { Id = 1, CardId = 2, InvoiceNumber = "Q1", DateOccurred = DateTime.Today });
                database.Table<SaleQuote>().Add(new SaleQuote { Id = 2, CardId = 2, InvoiceNumber = "Q2", DateOccurred = DateTime.Today, InvoiceDelivery = DocumentAction.Email });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 2, InvoiceNumber = "I1", DateOccurred = DateTime.Today, InvoiceDelivery = DocumentAction.Email });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 2, CardId = 2, InvoiceNumber = "I2", DateOccurred = DateTime.Today });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 3, CardId = 2, InvoiceNumber = "I3", DateOccurred = DateTime.Today, InvoiceDelivery = DocumentAction.Email, LayoutType = LayoutType.Item });
                database.Save();

                // Each tab lists by its own kind; its advanced filters (those of a tab with forms of its own, only its kinds) record a kind of theirs, with its form, and the tab lists by it.
                var printKinds = "Invoice Order CashSale Quote ItemLabel OrderLabel CashSaleLabel QuoteLabel InvoicePackingSlip InvoiceOrderPackingSlip CashSalePackingSlip";
                // Each tuple holds the screen, the tab, the filter dialog, the dialog's kind
                // field, the kind recorded, the numbers listed before and after, the form name
                // kept for the kind, and the kinds offered. For example, the purchases print tab
                // lists O1 O3, and once recorded as OrderBehind it lists only O3.
                var tabs = new[]
                {
                    (UIViewType.PrintPurchases, "Print Purchases Printing", UIViewType.PrintPurchasesAdvancedFilters, "Purchase Type", "OrderBehind", "O1 O3", "O3", "Plain OrderBehind", "OrderToBeBilled OrderToBeDelivered OrderBehind"),
                    (UIViewType.PrintPurchases, "Print Purchases Email", UIViewType.PrintPurchasesAdvancedFilters, "Purchase Type", "Service", "B2 O2", "B2", "Plain PurchaseServicePrint", "Item Service Both"),
                    (UIViewType.PrintInvoices, "Print Invoices Printing", UIViewType.PrintInvoicesAdvancedFilters, "Sales Types Detailed", "Quote", "I2", "Q1", "Plain QuoteType1", printKinds),
                    (UIViewType.PrintInvoices, "Print Invoices Email", UIViewType.PrintInvoicesAdvancedFilters, "Sales Types Detailed", "ServiceInvoice", "I3", "I1", "Plain ServiceInvoice", "ServiceInvoice TimeBillingInvoice ProductInvoice ProductOrder"),
                };
                GenericView tab = null;
                // Rows differ by screen, so each number is read by reflection from the first
                // property whose name ends in Number. tab is captured and reassigned, so the
                // lambda always reads the current tab.
                Func<string> listed = () => string.Join(" ", Rows(tab).Cast<object>().Select(r => r.GetType().GetProperties().First(p => p.Name.EndsWith("Number")).GetValue(r)));
                foreach (var (screen, text, filtersView, field, kind, before, after, _, offered) in tabs)
                {
                    // Each pass opens its screen from the Screens menu and takes the tab by its
                    // text.
                    tab = SalesPurchasesReachTests.Tab(ScreenReachTests.FromScreensMenu(file, screen), text);
                    // The tab's own default kind gives the before listing.
                    WaitFor(() => listed() == before);
                    Assert.Equal(before, listed());
                    Press(tab, "Advanced Filters");
                    if (offered != null)
                    {
                        // The kinds the dialog offers are compared as one space-joined string, in
                        // the combo box's order.
                        Assert.Equal(offered, string.Join(" ", ((ComboBox)ViewFieldsTests.Field(View(file, filtersView), null, field)).Items.Cast<object>()));
                    }
                    // The dialog is found again by view type for each call.
                    FindAndAgedOpenTests.Pick(View(file, filtersView), field, kind);
                    Press(View(file, filtersView), "Record");
                    // After Record the tab lists by the recorded kind.
                    WaitFor(() => listed() == after);
                    Assert.Equal(after, listed());
                }
                // The purchases' print tab records each of its kinds of order and lists by it, and prints on the kind's form.
                tab = SalesPurchasesReachTests.Tab(View(file, UIViewType.PrintPurchases), "Print Purchases Printing");
                // OrderToBeDelivered lists only O1, and OrderToBeBilled lists O1 and O3.
                foreach (var (kind, orders) in new[] { ("OrderToBeDelivered", "O1"), ("OrderToBeBilled", "O1 O3") })
                {
                    Press(tab, "Advanced Filters");
                    FindAndAgedOpenTests.Pick(View(file, UIViewType.PrintPurchasesAdvancedFilters), "Purchase Type", kind);
                    Press(View(file, UIViewType.PrintPurchasesAdvancedFilters), "Record");
                    WaitFor(() => listed() == orders);
                    Assert.Equal(orders, listed());
                }
                // The first row of the OrderToBeBilled list is ticked. The PDF must name that
                // kind's form, and the tab must stay open after printing.
                Rows(tab).Cast<UIPrintPurchasesSummary>().First().Checked = true;
                Press(tab, "Print");
                Assert.False(tab.IsDisposed);
                Assert.Contains("Plain OrderToBeBilled", File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(file.Folder, "Company Printed"), "*.pdf"))));
                // The invoices' print tab records Invoice with the service layout and lists the service invoice waiting to be printed.
                tab = SalesPurchasesReachTests.Tab(View(file, UIViewType.PrintInvoices), "Print Invoices Printing");
                // The dialog is reopened on the invoices print tab, which is left as the last pass
                // recorded it.
                Press(tab, "Advanced Filters");
                // Invoice, together with the ServiceSales sale type picked next, lists only I2,
                // the service invoice with no delivery mark.
                FindAndAgedOpenTests.Pick(View(file, UIViewType.PrintInvoicesAdvancedFilters), "Sales Types Detailed", "Invoice");
                FindAndAgedOpenTests.Pick(View(file, UIViewType.PrintInvoicesAdvancedFilters), "Sale Type", "ServiceSales");
                Press(View(file, UIViewType.PrintInvoicesAdvancedFilters), "Record");
                WaitFor(() => listed() == "I2");
                Assert.Equal("I2", listed());
                // The invoices e-mail tab, still recorded as ServiceInvoice, sends its one
                // invoice, I1, to the customer's address.
                Assert.Contains("accounts@harbourcafe.example", Assert.Single(SendTicked(file, SalesPurchasesReachTests.Tab(View(file, UIViewType.PrintInvoices), "Print Invoices Email"), 1, null)));

                // Each form is kept: the dialog's as the user's for its kind, the tab's as its kind's last used.
                var kept = Database(file).Table<UserPropertyString>().Select(p => p.Value).Concat(Database(file).Table<LastUsedForm>().Select(f => f.FormName)).ToList();
                // Item8 is the form name in each tuple.
                Assert.All(tabs, t => Assert.Contains(t.Item8, kept));
            }
        }

        [Fact]
        public void Print_remittance_advices_tabs_offer_the_kinds_they_have_a_form_for_and_print_and_e_mail_the_spend_money_marked_for_each()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // One supplier with an e-mail address, paid by the three spend money payments
                // below.
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Flour Mill", "accounts@flourmill.example");
                // 19 and 39 are marked to be printed and 29 to be e-mailed, all paid from the
                // cheque account.
                foreach (var (amount, delivery) in new[] { (19m, "To be printed"), (29m, "To be emailed"), (39m, "To be printed") })
                {
                    var spend = ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney);
                    FindAndAgedOpenTests.Pick(spend, "Account", "Cheque Account");
                    FindAndAgedOpenTests.Pick(spend, "Card", "Flour Mill");
                    FindAndAgedOpenTests.Pick(spend, "Remittance Status", delivery);
                    LedgerKindsTests.Record(spend, null, "Flour", "Paid Amount", "Rent", amount);
                }
                // Reopened, so the print screens read the three recorded payments.
                file.Reopen();

                // Each tab's advanced filters offer the kinds it has a form for; each recorded lists the payment of its kind waiting (none is electronic).
                var advices = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintAdvices);
                // Printed before Advanced Filters, the 19 goes on the form of the kind the print tab opens on, Cheque.
                var printing = SalesPurchasesReachTests.Tab(advices, "Print Advices Printing");
                // The print tab lists the two marked to be printed, 19 and 39; row 0 is the 19,
                // which is ticked and printed.
                WaitFor(() => Rows(printing).Count == 2);
                ((dynamic)Rows(printing)[0]).Checked = true;
                Press(printing, "Print");
                GenericView tab = null;
                // Amounts are read by reflection from each row's Amount property and space-joined;
                // an empty list gives an empty string.
                Func<string> listed = () => string.Join(" ", Rows(tab).Cast<object>().Select(r => r.GetType().GetProperty("Amount").GetValue(r)));
                // For each tab: its filter dialog, the kinds offered, and the one amount left
                // waiting. The 19 already printed leaves 39 on the print tab, while 29 is the only
                // payment on the e-mail tab.
                foreach (var (text, filters, offered, amount) in new[] { ("Print Advices Printing", UIViewType.PrintAdvicesPrintAdvancedFilters, "All Cheque EFT", "39"), ("Print Advices Email", UIViewType.PrintAdvicesAdvancedFilters, "All Cheque BPay", "29") })
                {
                    tab = SalesPurchasesReachTests.Tab(advices, text);
                    // The third kind offered, EFT or BPay, is recorded first and lists nothing, as
                    // none of these payments is electronic. All and then Cheque each list the
                    // tab's amount.
                    foreach (var kind in new[] { offered.Split(' ')[2], "All", "Cheque" })
                    {
                        Press(tab, "Advanced Filters");
                        // Both dialogs offer All and Cheque, and differ only in their third kind.
                        Assert.Equal(offered, string.Join(" ", ((ComboBox)ViewFieldsTests.Field(View(file, filters), null, "Payment Type")).Items.Cast<object>()));
                        FindAndAgedOpenTests.Pick(View(file, filters), "Payment Type", kind);
                        Press(View(file, filters), "Record");
                        // On the print tab this is empty for EFT and 39 for All and Cheque.
                        var expected = kind == "All" || kind == "Cheque" ? amount : "";
                        WaitFor(() => listed() == expected);
                        Assert.Equal(expected, listed());
                    }
                }
                // Back on the print tab, last recorded as Cheque, the 39 is ticked on the next
                // line and printed.
                printing = SalesPurchasesReachTests.Tab(advices, "Print Advices Printing");
                ((dynamic)Rows(printing)[0]).Checked = true;
                Press(printing, "Print");
                // The e-mail tab lists anew once sent: the 29 is no longer waiting.
                Assert.Contains("accounts@flourmill.example", Assert.Single(SendTicked(file, SalesPurchasesReachTests.Tab(advices, "Print Advices Email"), 1, null, 0)));
                // The e-mail tab's send takes the 29 and leaves nothing listed. Two PDFs on the
                // cheque advice form remain, one for the 19 and one for the 39.
                Assert.Equal(2, Directory.GetFiles(Path.Combine(file.Folder, "Company Printed"), "*.pdf").Count(f => Path.GetFileName(f).StartsWith("Plain PrintChequeRemittanceAdvice")));
                // No spend money is still marked to be printed or e-mailed.
                Assert.All(Database(file).Table<CashPayment>(), p => Assert.Equal(DocumentAction.None, p.RemittanceStatus));
                // Each tab kept the cheque form it chose as that kind's last used.
                Func<CompanyDefaultFormType, string> kept = type => Database(file).Table<LastUsedForm>().Single(f => f.FormType == type).FormName;
                // Each tab's form is kept under its own form type, so the two choices do not
                // overwrite each other.
                Assert.Equal(("Plain PrintChequeRemittanceAdvice", "Plain PaymentCheque"), (kept(CompanyDefaultFormType.ReceivablesPrintRemittanceAdviceCheque), kept(CompanyDefaultFormType.SupplierPaymentChequePrinting)));
            }
        }

        [Fact]
        public void Print_receipts_tabs_print_and_e_mail_the_receive_payment_payments_marked_for_each_beside_the_receive_money_receipts()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                // A customer with an e-mail address, made through the new card screen.
                FindAndAgedOpenTests.NewCard(file, "Customer", "Dockside Deli", "accounts@docksidedeli.example");
                // A 65 invoice for the customer, which gives the payments below a sale to apply
                // to.
                NewRecordKindsTests.Click(file, "SaleInvoice");
                LedgerKindsTests.Record(NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView), null, "Catering", null, "Service Income", 65m, "Dockside Deli");
                // Payments of 40, to be printed, and 25, to be e-mailed; each amount is typed into
                // the field as text.
                foreach (var (amount, status) in new[] { ("40", "To be printed"), ("25", "To be emailed") })
                {
                    var payment = ScreenReachTests.FromScreensMenu(file, UIViewType.ReceivePayment);
                    FindAndAgedOpenTests.Pick(payment, "Account", "Cheque Account");
                    FindAndAgedOpenTests.Pick(payment, "Card", "Dockside Deli");
                    FindAndAgedOpenTests.Pick(payment, "Receipt Status", status);
                    ViewFieldsTests.Field(payment, null, "Amount Received").Text = amount;
                    Press(payment, "Record");
                }
                // A receive money receipt of 15, to be printed, alongside the payments.
                var receipt = ScreenReachTests.FromScreensMenu(file, UIViewType.ReceiveMoney);
                FindAndAgedOpenTests.Pick(receipt, "Receipt Status", "To be printed");
                LedgerKindsTests.Record(receipt, "Cheque Account", "Takings", "Received Amount", "Interest Income", 15m, "Dockside Deli");
                file.Reopen();
                // Both payments are stored with a receipt status still set.
                Assert.Equal(2, Database(file).Table<ReceivePaymentEvent>().Count(p => p.ReceiptStatus != DocumentAction.None));

                // The print tab lists the payment to be printed beside the receipt, and prints both.
                var printing = SalesPurchasesReachTests.Tab(ScreenReachTests.FromScreensMenu(file, UIViewType.PrintReceipts), "Print Receipts Printing");
                // The print tab shows the 15 receipt and the 40 payment together.
                WaitFor(() => Rows(printing).Count == 2);
                // The amounts are sorted, so the check does not depend on the tab's order.
                Assert.Equal(new[] { 15m, 40m }, Rows(printing).Cast<UIPrintReceiptsSummary>().Select(r => r.Amount).OrderBy(a => a));
                foreach (dynamic row in Rows(printing))
                {
                    row.Checked = true;
                }
                // Both ticked rows are printed by one press; the single PDF asserted below holds
                // them.
                Press(printing, "Print");
                // The e-mail tab lists the payment to be e-mailed, and sends it.
                Assert.Contains("accounts@docksidedeli.example", Assert.Single(SendTicked(file, ScreenReachTests.FromScreensMenu(file, UIViewType.PrintReceiptsEmail), 1, null, 0)));
                // The e-mail screen has listed only the 25 and is empty once it is sent; one PDF
                // is on disk.
                Assert.Single(Directory.GetFiles(Path.Combine(file.Folder, "Company Printed"), "*.pdf"));
                // Every receipt status is cleared afterwards, for the payments and the receipt
                // alike.
                Assert.All(Database(file).Table<ReceivePaymentEvent>(), p => Assert.Equal(DocumentAction.None, p.ReceiptStatus));
                Assert.Equal(DocumentAction.None, Database(file).Table<CashReceipt>().Single().ReceiptStatus);
            }
        }

        [Fact]
        public void Print_receipts_e_mail_tab_marks_the_receipts_it_sent_and_lists_anew_so_none_is_sent_twice()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Customer", "Dockside Deli", "accounts@docksidedeli.example");
                // Two receive money receipts of 40 and 25, both marked to be e-mailed.
                foreach (var amount in new[] { 40m, 25m })
                {
                    var receipt = ScreenReachTests.FromScreensMenu(file, UIViewType.ReceiveMoney);
                    FindAndAgedOpenTests.Pick(receipt, "Receipt Status", "To be emailed");
                    LedgerKindsTests.Record(receipt, "Cheque Account", "Takings", "Received Amount", "Interest Income", amount, "Dockside Deli");
                }
                // Reopened so the e-mail screen reads both recorded receipts.
                file.Reopen();

                // The 40 ticked and sent is no longer listed; then all ticked and sent, the 25 alone goes.
                var email = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintReceiptsEmail);
                WaitFor(() => Rows(email).Count == 2);
                // Only the 40 is ticked for the first send.
                Rows(email).Cast<UIPrintReceiptsEmailSummary>().Single(r => r.Amount == 40m).Checked = true;
                // The same show-message setting that SendTicked turns off is turned off here by
                // hand, because this first send is made outside SendTicked.
                UserSettingsStorageHelper.SetShowMessageSetting(MessageOptionType.EmailPrintPreview, email.Controller.Context.CompanyLicence.DataFileGuid.ToString());
                Press(email, "Send E-mail");
                // The sent 40 drops off the list, leaving the 25.
                WaitFor(() => Rows(email).Count == 1);
                Assert.Equal(25m, Rows(email).Cast<UIPrintReceiptsEmailSummary>().Single().Amount);
                // SendTicked returns every message in the outbox, including the first send's.
                var sent = SendTicked(file, email, 1, null, 0);
                // Each receipt was e-mailed once.
                Assert.Equal(new[] { 1, 1 }, new[] { "CR000001", "CR000002" }.Select(number => sent.Count(e => e.Contains(number))));
                // Each receipt number appears in exactly one message, so the 40 was not sent again
                // with the 25, and both statuses are cleared.
                Assert.All(Database(file).Table<CashReceipt>(), r => Assert.Equal(DocumentAction.None, r.ReceiptStatus));
            }
        }

        [Fact]
        public void Bills_paid_from_the_cheque_account_are_printed_on_print_cheques_and_their_advices_printed_and_e_mailed_on_print_remittance_advices()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                // A supplier with an e-mail address, for the bills and payments below.
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies", "accounts@dockside.example");
                // A spend money payment of 18.20 from the cheque account; Print Cheques lists it
                // alongside the bill payments.
                var spend = ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney);
                FindAndAgedOpenTests.Pick(spend, "Account", "Cheque Account");
                LedgerKindsTests.Record(spend, null, "Rent", "Paid Amount", "Rent", 18.20m);
                // Two bills of 55 and 26, each paid in full by a bill payment numbered 9 or 10.
                // The 55 is to be printed and the 26 to be e-mailed.
                foreach (var (amount, delivery, number) in new[] { ("55", "To be printed", "9"), ("26", "To be emailed", "10") })
                {
                    Purchase(file, EnterPurchasesFormType.Bill, UIViewType.PurchaseBillView, amount);
                    var payment = PurchasesInventoryTests.FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PayBill);
                    FindAndAgedOpenTests.Pick(payment, "Card", "Dockside Supplies");
                    FindAndAgedOpenTests.Pick(payment, "Account", "Cheque Account");
                    FindAndAgedOpenTests.Pick(payment, "Remittance Status", delivery);
                    ViewFieldsTests.Field(payment, null, "Event Id").Text = number;
                    ViewFieldsTests.Field(payment, null, "Amount Paid").Text = amount;
                    // The whole amount is typed as applied on row 0 of the payment's lines grid.
                    PurchasesInventoryTests.Type(PurchasesInventoryTests.Grid(payment), 0, "AppliedAmount", amount);
                    Press(payment, "Record");
                    // Closed, so the next pass opens a new payment screen.
                    payment.Close();
                }
                // Reopened, so the print screens read what was recorded.
                file.Reopen();

                // Print Cheques lists the bill payments beside the spend money under All, and alone under PayBills with their numbers
                // in the range 8 to 10 and the supplier as payee; the 55 is printed.
                Func<GenericView, string> listed = list => string.Join(" ", Rows(list).Cast<object>().Select(r => ((decimal)r.GetType().GetProperty("Amount").GetValue(r)).ToString("0.##")));
                // Waits for the listing and then asserts it. Amounts are formatted with 0.##, so
                // 18.20 reads 18.2 and whole amounts show no decimals.
                Action<GenericView, string> lists = (list, amounts) =>
                {
                    WaitFor(() => listed(list) == amounts);
                    Assert.Equal(amounts, listed(list));
                };
                var cheques = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintingCheques);
                // All three payments are listed when the screen opens.
                lists(cheques, "18.2 55 26");
                Press(cheques, "Advanced Filters");
                // PayBills, with numbers from 8 to 10, keeps the two bill payments numbered 9 and
                // 10 and drops the spend money.
                FindAndAgedOpenTests.Pick(View(file, UIViewType.PrintingChequesAdvancedFilters), "Cheque Type", "PayBills");
                ViewFieldsTests.Field(View(file, UIViewType.PrintingChequesAdvancedFilters), null, "Cheque From Id").Text = "8";
                ViewFieldsTests.Field(View(file, UIViewType.PrintingChequesAdvancedFilters), null, "Cheque To Id").Text = "10";
                Press(View(file, UIViewType.PrintingChequesAdvancedFilters), "Record");
                lists(cheques, "55 26");
                // Every listed cheque has the supplier as payee.
                Assert.All(Rows(cheques).Cast<object>(), r => Assert.Equal("Dockside Supplies", r.GetType().GetProperty("Payee").GetValue(r)));
                ((dynamic)Rows(cheques)[0]).Checked = true;
                // Row 0, the 55, is ticked on the line above and printed as a cheque.
                Press(cheques, "Print");

                // The print tab, opened on Cheque, lists the 55 and prints it on the cheque advice form; the e-mail tab lists the 26 under All and BPay, which it opens on, and sends it.
                var advices = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintAdvices);
                // The print tab opens on Cheque and lists only the 55 marked to be printed.
                var printing = SalesPurchasesReachTests.Tab(advices, "Print Advices Printing");
                lists(printing, "55");
                ((dynamic)Rows(printing)[0]).Checked = true;
                Press(printing, "Print");
                var email = SalesPurchasesReachTests.Tab(advices, "Print Advices Email");
                // The e-mail tab lists only the 26.
                lists(email, "26");
                // The 26 stays listed when All and then BPay is recorded.
                foreach (var kind in new[] { "All", "BPay" })
                {
                    Press(email, "Advanced Filters");
                    FindAndAgedOpenTests.Pick(View(file, UIViewType.PrintAdvicesAdvancedFilters), "Payment Type", kind);
                    Press(View(file, UIViewType.PrintAdvicesAdvancedFilters), "Record");
                    lists(email, "26");
                }
                Assert.Contains("accounts@dockside.example", Assert.Single(SendTicked(file, email, 1, null, 0)));
                // The second space-separated word of each PDF name, sorted: one cheque file and
                // one cheque remittance advice.
                Assert.Equal(new[] { "Cheques", "PrintChequeRemittanceAdvice" }, Directory.GetFiles(Path.Combine(file.Folder, "Company Printed"), "*.pdf").Select(f => Path.GetFileName(f).Split(' ')[1]).OrderBy(f => f));
                var paid = Database(file).Table<PayBillEvent>().OrderBy(p => p.Amount.Value).ToList();
                // Ordered by amount: the 26 was not printed as a cheque and the 55 was, and
                // neither is still marked for a remittance advice.
                Assert.Equal(new[] { (26m, false, DocumentAction.None), (55m, true, DocumentAction.None) }, paid.Select(p => (p.Amount.Value, p.ChequeAlreadyPrinted, p.RemittanceStatus)));
            }
        }

        [Fact]
        public void A_cheque_printed_or_marked_printed_marks_its_own_payment_alone_not_another_account_s_of_the_same_number()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                // Spend Money no. 700 from three accounts, each with its account as memo.
                foreach (var (account, amount) in new[] { ("Cheque Account", 11m), ("Cash on Hand", 22m), ("Electronic Clearing Account", 33m) })
                {
                    // Spend money number 700 from three accounts, with amounts 11, 22 and 33 to
                    // tell them apart.
                    var spend = ScreenReachTests.FromScreensMenu(file, UIViewType.SpendMoney);
                    FindAndAgedOpenTests.Pick(spend, "Account", account);
                    ViewFieldsTests.Field(spend, null, "Event Id").Text = "700";
                    LedgerKindsTests.Record(spend, null, account, "Paid Amount", "Rent", amount);
                }
                // Reopened before anything is marked or printed.
                file.Reopen();

                // Mark As Printed on the Cash on Hand's 700, opened from Find Transactions.
                var cash = LedgerKindsTests.Found(file, "Cash on Hand", UIViewType.SpendMoney);
                // Marking the cash payment as printed must leave the other payments numbered 700
                // as they are.
                Press(cash, "Mark As Printed");
                cash.Close();

                // Print Cheques, opened on the Cheque Account, lists its 700 alone, unprinted; ticked and printed; the Electronic Clearing Account's is still listed unprinted.
                var cheques = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintingCheques);
                WaitFor(() => Rows(cheques).Count > 0);
                // Opened on the cheque account, only the 11 is listed; the 22 and 33 belong to
                // other accounts.
                Assert.Equal(new[] { 11m }, Rows(cheques).Cast<UIPrintingChequesSummary>().Select(c => c.Amount));
                Rows(cheques).Cast<UIPrintingChequesSummary>().Single().Checked = true;
                // The 11 is printed; this must mark the cheque account's 700 alone.
                Press(cheques, "Print");
                cheques.Close();
                file.Reopen();
                cheques = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintingCheques);
                Press(cheques, "Advanced Filters");
                var filters = View(file, UIViewType.PrintingChequesAdvancedFilters);
                FindAndAgedOpenTests.Pick(filters, "Account Id", "Electronic Clearing Account");
                // Unprinted only is ticked by default, so the 33, still unprinted, is listed.
                Assert.True(((CheckBox)ViewFieldsTests.Field(filters, null, "Select Unprinted Only")).Checked);
                Press(filters, "Record");
                WaitFor(() => Rows(cheques).Count > 0);
                Assert.Equal(new[] { 33m }, Rows(cheques).Cast<UIPrintingChequesSummary>().Select(c => c.Amount));
                // Ordered by amount: 11 printed, 22 marked printed, and 33 left unprinted, even
                // though all three share the number 700.
                Assert.Equal(new[] { (11m, true), (22m, true), (33m, false) }, Database(file).Table<CashPayment>().OrderBy(p => p.PaidAmount).Select(p => (p.PaidAmount, p.ChequeAlreadyPrinted)));
            }
        }

        /// <summary>The purchases accounts, with the bank account paid from linked as a new company file links it.</summary>
        internal static void PurchasesSetup(OpenCompanyFile file)
        {
            // PurchaseEntryTests.Setup returns the database it filled, so the default account row
            // can be added before saving.
            var database = PurchaseEntryTests.Setup(file);
            // Bank becomes the pay-from default account setting, the link the summary describes.
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.BankPayAccount, AccountId = Bank });
            database.Save();
            // FailingAlert, so a refused Record surfaces as an exception that the tests assert on.
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
        }

        /// <summary>A purchase of that kind opened new for the supplier, its lines added with Add Line on the expense account of those amounts.</summary>
        internal static GenericView NewPurchase(OpenCompanyFile file, UIViewType viewType, params decimal[] amounts)
        {
            file.Presenter.ShowUIView(viewType, new EntityInfo(EditMode.New));
            var view = View(file, viewType);
            // The controller is used only through IControllerBusinessObject, so the same code
            // serves quotes, orders and bills.
            var purchase = (IControllerBusinessObject)view.Controller;
            WaitFor(() => purchase.GetDataRecord() != null);
            object record = purchase.GetDataRecord();
            // The supplier is card 1, as the customer of the sales setup is.
            record.GetType().GetProperty("Card").SetValue(record, SaleEntryTests.CustomerLookup(view.Controller.Context));
            // Card 1 is set through reflection, because the record is known only as object here.
            foreach (var amount in amounts)
            {
                // Add Line appends a row; the last row is taken as the new line, and its account
                // and amount are set directly.
                Press(view, "Add Line");
                var line = (UIEnterPurchasesLine)Rows(view)[Rows(view).Count - 1];
                // Every line posts to the account whose id is Expense.
                line.Account = SaleEntryTests.Reference<UIAccount, IAccount>(file.Context(), Expense);
                line.Amount = amount;
            }
            return view;
        }

        /// <summary>A supplier debit entered on the bill screen: a bill of negative amounts.</summary>
        private static int SupplierDebit(OpenCompanyFile file, params decimal[] amounts)
        {
            // Negative amounts entered on the bill screen make a bill owing a negative balance;
            // -30 and -20 give -50, as the debit test shows.
            Press(NewPurchase(file, UIViewType.PurchaseBillView, amounts), "Record");
            // The debit is taken as the newest bill, the one with the highest id.
            return Database(file).Table<PurchaseEvent>().Max(b => b.Id);
        }

        /// <summary>The purchases register listing this month's purchases, on the row of that purchase.</summary>
        private static GenericView RegisterOn(OpenCompanyFile file, int purchaseId)
        {
            file.Presenter.ShowUIView(UIViewType.PurchaseRegister, EntityInfo.Empty);
            var register = View(file, UIViewType.PurchaseRegister);
            var purchases = (PurchaseBillController)register.Controller;
            // The Refunds list type with an empty filter, followed by a refresh, loads the
            // register rows the wait looks for.
            purchases.ListType = PurchaseRegisterTypes.Refunds;
            purchases.SetSearchFilter(new PurchaseRegisterFilter());
            purchases.InvokeUIRefresh();
            // Waits until the purchase's row is bound before selecting it.
            WaitFor(() => Rows(register).Cast<IUIPurchaseRegister>().Any(r => r.Id == purchaseId));
            var grid = register.Controls.OfType<DataGridView>().Single();
            var row = grid.Rows.Cast<DataGridViewRow>().Single(r => ((IUIPurchaseRegister)r.DataBoundItem).Id == purchaseId);
            // Setting CurrentCell selects the row that the register's buttons act on. Only a
            // visible cell can be made current, hence the first visible one.
            grid.CurrentCell = row.Cells.Cast<DataGridViewCell>().First(c => c.Visible);
            return register;
        }

        [Fact]
        public void A_supplier_debit_entered_on_the_bill_screen_is_applied_to_the_suppliers_bill_from_the_purchases_register()
        {
            using (var file = new OpenCompanyFile())
            {
                PurchasesSetup(file);
                // A bill of 60 dated yesterday, then a debit of -30 and -20 that owes -50.
                var bill = PurchaseEntryTests.Bill(file.Context(), 60m, DateTime.Today.AddDays(-1));
                var debit = SupplierDebit(file, -30m, -20m);
                Assert.Equal(-50m, Database(file).Table<PurchaseEvent>().Single(b => b.Id == debit).BalanceDue);

                // The register is left on the debit's row, so Apply to Purchase acts on it.
                Press(RegisterOn(file, debit), "Apply to Purchase");
                var apply = View(file, UIViewType.ApplyPurchaseReturn);
                // The apply screen offers the bill as one line, with the whole 50 applied.
                Assert.Equal(50m, Rows(apply).Cast<IUISettlePurchaseReturnEventLine>().Single().AppliedAmount);
                Press(apply, "Record");
                file.Reopen();

                Assert.Equal(0m, Database(file).Table<PurchaseEvent>().Single(b => b.Id == debit).BalanceDue);
                // The debit is used up, and the bill owes 60 less 50, which is 10.
                Assert.Equal(10m, Database(file).Table<PurchaseEvent>().Single(b => b.Id == bill).BalanceDue);
            }
        }

        [Fact]
        public void A_supplier_debit_is_refunded_from_the_purchases_register_and_no_more_than_the_debit_is_taken()
        {
            using (var file = new OpenCompanyFile())
            {
                PurchasesSetup(file);
                // A debit of -15 and -10, owing -25.
                var debit = SupplierDebit(file, -15m, -10m);

                Press(RegisterOn(file, debit), "Receive Refund");
                var refund = (SettleReturnsAndDebitsController)View(file, UIViewType.RefundFromSupplier).Controller;
                refund.DataRecord.BusinessObject.AccountId = Bank;
                // 26 is more than the 25 of the debit, so Record is refused; 25 is then taken.
                refund.DataRecord.ReceivedAmount = 26m;
                Assert.Throws<InvalidOperationException>(() => Press(View(file, UIViewType.RefundFromSupplier), "Record"));
                refund.DataRecord.ReceivedAmount = 25m;
                Press(View(file, UIViewType.RefundFromSupplier), "Record");
                file.Reopen();

                Assert.Equal(0m, Database(file).Table<PurchaseEvent>().Single(b => b.Id == debit).BalanceDue);
                // The bank rises by the 25 refunded, and the debit owes nothing.
                Assert.Equal(25m, Database(file).Table<Account>().Single(a => a.Id == Bank).CurrentBalance);
            }
        }

        /// <summary>On Enter Purchases, a purchase of that kind for Dockside Supplies of one line of that amount on Office Supplies, paid today that much; recorded.</summary>
        private static void Purchase(OpenCompanyFile file, EnterPurchasesFormType kind, UIViewType viewType, string amount, string paidToday = null)
        {
            // Opens the bill screen and switches its kind. The kind's own screen is then waited
            // for, which for Bill is the same bill view.
            NewRecordKindsTests.Click(file, "PurchaseBill");
            NewRecordKindsTests.Choose(NewRecordKindsTests.Loaded(file, UIViewType.PurchaseBillView), "Kind", kind.ToString());
            var purchase = NewRecordKindsTests.Loaded(file, viewType);
            FindAndAgedOpenTests.Pick(purchase, "Card", "Dockside Supplies");
            Press(purchase, "Add Line");
            // The line's account is chosen by name in the grid cell.
            PurchasesInventoryTests.Choose(PurchasesInventoryTests.Grid(purchase).Rows[0].Cells["Account"], "Office Supplies");
            PurchasesInventoryTests.Type(PurchasesInventoryTests.Grid(purchase), 0, "Amount", amount);
            // Paid Today is typed only when given, so purchases without a deposit leave the field
            // as it opens.
            if (paidToday != null)
            {
                ViewFieldsTests.Field(purchase, null, "Paid Today").Text = paidToday;
            }
            Press(purchase, "Record");
        }

        /// <summary>After reopening, the balances of the accounts of those names; the ledger's debit balances add up to its credit balances.</summary>
        private static decimal[] Balances(OpenCompanyFile file, params string[] names)
        {
            // Reopened first, so only saved balances are read.
            file.Reopen();
            var accounts = Database(file).Table<Account>().Where(a => !a.IsHeader).ToList();
            // Debit-side accounts (asset, cost of sales, expense and other expense) count as
            // positive and all others as negative, and the total must be 0. For a 495 bill, Office
            // Supplies 495 counts +495 and Trade Creditors 495 counts -495.
            Assert.Equal(0m, accounts.Sum(a => new[] { AccountType.Asset, AccountType.CostOfSales, AccountType.Expense, AccountType.OtherExpense }.Contains(a.AccountType) ? a.CurrentBalance : -a.CurrentBalance));
            // Single requires each name to match exactly one non-header account; balances come
            // back in the order of the names.
            return names.Select(n => accounts.Single(a => a.Name == n).CurrentBalance).ToArray();
        }

        /// <summary>The Command Centre's purchases register, on the row of the purchase of that kind, with that button pressed.</summary>
        private static void FromRegister(OpenCompanyFile file, string purchaseType, string button)
        {
            var register = PurchasesInventoryTests.FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PurchaseRegister);
            // Selects the register row whose purchase type has that text before the button is
            // pressed.
            SalesPurchasesReachTests.Choose<IUIPurchaseRegister>(register, r => r.PurchaseType == purchaseType);
            Press(register, button);
        }

        [Fact]
        public void A_purchase_orders_deposit_is_on_deposits_paid_and_the_bill_made_from_the_order_takes_it_from_there_paying_nothing_more()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies");
                // An order of 495 with 150 paid today.
                Purchase(file, EnterPurchasesFormType.Order, UIViewType.PurchaseOrder, "495", "150");
                // The 150 leaves the cheque account for Deposits Paid, and an order owes creditors
                // nothing.
                Assert.Equal(new[] { -150m, 150m, 0m }, Balances(file, "Cheque Account", "Deposits Paid", "Trade Creditors"));

                FromRegister(file, "Order", "Convert to Bill");
                Press(NewRecordKindsTests.Loaded(file, UIViewType.PurchaseBillView), "Record");
                // Once converted, the bill owes 495 less the 150 deposit, which is 345. Deposits
                // Paid is cleared, and the cheque account is not paid again.
                Assert.Equal(new[] { -150m, 0m, 345m }, Balances(file, "Cheque Account", "Deposits Paid", "Trade Creditors"));
                var bill = Database(file).Table<PurchaseEvent>().Single();
                // The bill counts the deposit as already paid.
                Assert.Equal((150m, 345m), (bill.AmountPaid, bill.BalanceDue));
            }
        }

        [Fact]
        public void A_supplier_debit_applied_to_a_purchase_order_is_on_deposits_paid_once_refused_over_the_debit_and_the_bill_made_from_the_order_pays_nothing_more()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies");
                // A debit of -44 and an order of 495.
                Purchase(file, EnterPurchasesFormType.Bill, UIViewType.PurchaseBillView, "-44");
                Purchase(file, EnterPurchasesFormType.Order, UIViewType.PurchaseOrder, "495");
                FromRegister(file, "Bill", "Apply to Purchase");
                var apply = View(file, UIViewType.ApplyPurchaseReturn);
                var grid = PurchasesInventoryTests.Grid(apply);
                // 45 is more than the 44 debit, so Record is refused.
                grid.Rows[0].Cells["AppliedAmount"].Value = 45m;
                Assert.Throws<InvalidOperationException>(() => Press(apply, "Record"));
                Assert.Equal(new[] { 0m, -44m }, Balances(file, "Deposits Paid", "Trade Creditors"));
                // The refused application stored nothing: balances are unchanged and no settlement
                // exists.
                Assert.Empty(Database(file).Table<SettlePurchaseReturn>());

                FromRegister(file, "Bill", "Apply to Purchase");
                // Applying exactly 44 is accepted.
                PurchasesInventoryTests.Grid(View(file, UIViewType.ApplyPurchaseReturn)).Rows[0].Cells["AppliedAmount"].Value = 44m;
                Press(View(file, UIViewType.ApplyPurchaseReturn), "Record");
                // Applied, the 44 moves from creditors to Deposits Paid.
                Assert.Equal(new[] { 44m, 0m }, Balances(file, "Deposits Paid", "Trade Creditors"));

                FromRegister(file, "Order", "Convert to Bill");
                Press(NewRecordKindsTests.Loaded(file, UIViewType.PurchaseBillView), "Record");
                // The bill made from the order owes 495 less 44, which is 451; nothing is paid
                // from the cheque account.
                Assert.Equal(new[] { 0m, 0m, 451m }, Balances(file, "Cheque Account", "Deposits Paid", "Trade Creditors"));
            }
        }

        [Fact]
        public void Supplier_refunds_received_into_undeposited_funds_are_banked_by_a_bank_deposit_showing_their_method_locked_while_banked_and_listed_again_when_it_is_reversed()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies");
                var preferences = ScreenReachTests.FromScreensMenu(file, UIViewType.Preferences);
                ((CheckBox)ViewFieldsTests.Field(preferences, null, "Group Undeposited Funds")).Checked = true;
                // Grouping undeposited funds is turned on and recorded before any refund.
                Press(preferences, "Record");
                // A debit of -37.
                Purchase(file, EnterPurchasesFormType.Bill, UIViewType.PurchaseBillView, "-37");
                FromRegister(file, "Bill", "Receive Refund");
                // The first refund takes 25 of the 37, with a memo that lets it be found later.
                ViewFieldsTests.Field(View(file, UIViewType.RefundFromSupplier), null, "Received Amount").Text = "25";
                ViewFieldsTests.Field(View(file, UIViewType.RefundFromSupplier), null, "Memo").Text = "Refund of 25";
                Press(View(file, UIViewType.RefundFromSupplier), "Record");
                FromRegister(file, "Bill", "Receive Refund");
                var refund = View(file, UIViewType.RefundFromSupplier);
                // The second refund starts on Undeposited Funds with the 12 still owed, 37 less
                // 25.
                Assert.Equal(("1-1210  Undeposited Funds", "12"), (ViewFieldsTests.Field(refund, null, "Account").Text, ViewFieldsTests.Field(refund, null, "Received Amount").Text));
                // Only this refund gets a payment method.
                FindAndAgedOpenTests.Pick(refund, "Payment Method", "Cheque");
                Press(refund, "Record");
                // Both refunds together put 37 into Undeposited Funds.
                Assert.Equal(new[] { 37m }, Balances(file, "Undeposited Funds"));

                var deposit = ScreenReachTests.FromScreensMenu(file, UIViewType.BankDeposit);
                foreach (DataGridViewRow row in PurchasesInventoryTests.Grid(deposit).Rows)
                {
                    // Every listed refund is ticked for deposit.
                    row.Cells["DepositCheckState"].Value = true;
                }
                ViewFieldsTests.Field(deposit, null, "Memo").Text = "Refunds banked";
                Press(deposit, "Record");
                // The 37 moves from Undeposited Funds to the cheque account.
                Assert.Equal(new[] { 0m, 37m }, Balances(file, "Undeposited Funds", "Cheque Account"));
                // Banked, a refund opens locked as a banked receipt does.
                var banked = LedgerKindsTests.Found(file, "Refund of 25", UIViewType.RefundFromSupplier);
                // Once banked, the refund opens without Record or Delete.
                Assert.DoesNotContain(Buttons(banked), b => b.Text == "Record" || b.Text == "Delete");
                banked.Close();
                // Transactions are made unchangeable, so the deposit opens read-only, with Reverse
                // Transaction as its way back.
                LedgerKindsTests.Changeable(file, false);
                var recorded = LedgerKindsTests.Found(file, "Refunds banked", UIViewType.BankDeposit);
                // The deposit's lines show method and then amount: the first refund has no method,
                // the second Cheque.
                Assert.Equal(new[] { " 25", "Cheque 12" }, PurchasesInventoryTests.Grid(recorded).Rows.Cast<DataGridViewRow>().Select(r => r.Cells["PaymentMethodText"].Value + " " + r.Cells["Amount"].Value));
                Press(recorded, "Reverse Transaction");
                // With the reversal recorded, the funds go back to Undeposited Funds.
                Press(View(file, UIViewType.BankDeposit), "Record");
                Assert.Equal(new[] { 37m, 0m }, Balances(file, "Undeposited Funds", "Cheque Account"));
                // Listed again on a new deposit screen, this time with amount before method.
                Assert.Equal(new[] { "25 ", "12 Cheque" }, Rows(ScreenReachTests.FromScreensMenu(file, UIViewType.BankDeposit)).Cast<VALNEVIK.Huxley.UI.Model.Facades.Banking.UIPrepareBankDepositSummary>().Select(r => r.Amount + " " + r.PaymentMethod));
            }
        }

        /// <summary>The recorded transaction of that memo opened from Find Transactions: read-only, its amount changed where it shows and closed; opened again and reversed, the reversal's number, memo, amount and first line's amount as shown, recorded.</summary>
        private static (string Number, string Memo, string Amount, decimal Line) Reverse(OpenCompanyFile file, string memo, UIViewType screen, string amountField)
        {
            var opened = LedgerKindsTests.Found(file, memo, screen);
            // A recorded transaction opens without Record or Delete.
            Assert.DoesNotContain(Buttons(opened), b => b.Text == "Record" || b.Text == "Delete");
            var lines = PurchasesInventoryTests.Grid(opened);
            // The lines grid is read-only and the memo field disabled.
            Assert.True(lines.ReadOnly && !ViewFieldsTests.Field(opened, null, "Memo").Enabled);
            // The first line's amount cell is set to 150 and the screen closed. The reversal read
            // below must still come from the recorded amount, as the callers' negatives show.
            lines.Rows[0].Cells[amountField == null ? "Amount" : "AppliedAmount"].Value = 150m;
            opened.Close();
            // Found again through Find Transactions, the reversal is made from a freshly opened
            // screen.
            Press(LedgerKindsTests.Found(file, memo, screen), "Reverse Transaction");
            var reversal = View(file, screen);
            // The amount field's text is read only when a field is named; screens without one
            // return null.
            var shown = (ViewFieldsTests.Field(reversal, null, "Event Id").Text, ViewFieldsTests.Field(reversal, null, "Memo").Text, amountField == null ? null : ViewFieldsTests.Field(reversal, null, amountField).Text,
                Convert.ToDecimal(PurchasesInventoryTests.Grid(reversal).Rows[0].Cells[amountField == null ? "Amount" : "AppliedAmount"].Value));
            // Recorded, and the shown values returned for the caller to compare.
            Press(reversal, "Record");
            return shown;
        }

        [Fact]
        public void A_bill_payment_recorded_while_transactions_can_t_be_changed_opens_read_only_and_its_reversal_owes_the_bill_again()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies");
                // Transactions are made unchangeable before anything is recorded.
                LedgerKindsTests.Changeable(file, false);
                Purchase(file, EnterPurchasesFormType.Bill, UIViewType.PurchaseBillView, "495");
                // Balances before the payment: cheque 0, creditors 495, office supplies 495.
                var before = Balances(file, "Cheque Account", "Trade Creditors", "Office Supplies");
                var payment = PurchasesInventoryTests.FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PayBill);
                FindAndAgedOpenTests.Pick(payment, "Card", "Dockside Supplies");
                ViewFieldsTests.Field(payment, null, "Amount Paid").Text = "200";
                PurchasesInventoryTests.Type(PurchasesInventoryTests.Grid(payment), 0, "AppliedAmount", "200");
                Press(payment, "Record");
                // Paying 200 takes it from the cheque account and leaves 295 owed.
                Assert.Equal(new[] { -200m, 295m, 495m }, Balances(file, "Cheque Account", "Trade Creditors", "Office Supplies"));

                // The reversal is numbered CD000001, with a memo naming CP000001 and -200 in both
                // the amount and the line.
                Assert.Equal(("CD000001", "Reversal of CP000001; Dockside Supplies", "-200", -200m), Reverse(file, "Payment; Dockside Supplies", UIViewType.PayBill, "Amount Paid"));
                // All three balances are back where they were before the payment.
                Assert.Equal(before, Balances(file, "Cheque Account", "Trade Creditors", "Office Supplies"));
                var payments = Database(file).Table<PayBillEvent>().OrderBy(p => p.Id).ToList();
                Assert.Equal(new[] { ("CP000001", 200m, 200m), ("CD000001", -200m, -200m) }, payments.Select(p => (p.EventId, p.Amount.Value, p.Lines.Single().Amount.Value)));
                // The bill owes its full 495 again.
                Assert.Equal(495m, Database(file).Table<PurchaseEvent>().Single().BalanceDue);
            }
        }

        [Fact]
        public void A_sale_invoice_recorded_while_transactions_can_t_be_changed_opens_read_only_and_its_reversal_closes_it()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Customer", "Harbour Cafe");
                LedgerKindsTests.Changeable(file, false);
                NewRecordKindsTests.Click(file, "SaleInvoice");
                // An invoice of 110 on Service Income.
                LedgerKindsTests.Record(NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView), null, "Catering", null, "Service Income", 110m, "Harbour Cafe");
                Assert.Equal(new[] { 110m, 110m }, Balances(file, "Trade Debtors", "Service Income"));

                // The reversal has the next sale number and -110; the invoice screen has no amount
                // field, so that value is null.
                Assert.Equal(("00000002", "Reversal of sale 00000001", (string)null, -110m), Reverse(file, "Catering", UIViewType.SaleInvoiceView, null));
                Assert.Equal(new[] { 0m, 0m }, Balances(file, "Trade Debtors", "Service Income"));
                var sales = Database(file).Table<SaleEvent>().OrderBy(s => s.Id).ToList();
                // The invoice and its reversal both owe nothing.
                Assert.Equal(new[] { ("00000001", 110m, 0m), ("00000002", -110m, 0m) }, sales.Select(s => (s.EventId, s.TotalAmount, s.BalanceDue)));
                Assert.Equal(-110m, sales[1].Lines.Single().Amount);
            }
        }

        [Fact]
        public void A_purchase_bill_recorded_while_transactions_can_t_be_changed_opens_read_only_and_its_reversal_closes_it()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies");
                LedgerKindsTests.Changeable(file, false);
                // A bill of 495 on Office Supplies.
                Purchase(file, EnterPurchasesFormType.Bill, UIViewType.PurchaseBillView, "495");
                Assert.Equal(new[] { 495m, 495m }, Balances(file, "Trade Creditors", "Office Supplies"));

                // The reversal's number and memo follow those of the bill, with -495 on its line.
                Assert.Equal(("00000002", "Reversal of 00000001; Dockside Supplies", (string)null, -495m), Reverse(file, "Purchase; Dockside Supplies", UIViewType.PurchaseBillView, null));
                Assert.Equal(new[] { 0m, 0m }, Balances(file, "Trade Creditors", "Office Supplies"));
                var bills = Database(file).Table<PurchaseEvent>().OrderBy(b => b.Id).ToList();
                // The bill and its reversal both owe nothing.
                Assert.Equal(new[] { ("00000001", 495m, 0m), ("00000002", -495m, 0m) }, bills.Select(b => (b.EventId, b.TotalAmount, b.BalanceDue)));
            }
        }

        [Fact]
        public void An_invoice_and_a_bill_reversed_from_the_customer_and_supplier_balances_close_with_their_reversals()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Customer", "Harbour Cafe");
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies");
                LedgerKindsTests.Changeable(file, false);
                NewRecordKindsTests.Click(file, "SaleInvoice");
                // An invoice of 693 and a bill of 374, both recorded while transactions can't be
                // changed.
                LedgerKindsTests.Record(NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView), null, "Catering", null, "Service Income", 693m, "Harbour Cafe");
                Purchase(file, EnterPurchasesFormType.Bill, UIViewType.PurchaseBillView, "374");
                // Each balances list is opened, its only row chosen and opened on the historical
                // screen, and then reversed and recorded.
                foreach (var (balances, screen) in new[] { (UIViewType.CustomerBalances, UIViewType.HistoricalSale), (UIViewType.SupplierBalances, UIViewType.HistoricalPurchase) })
                {
                    var list = ScreenReachTests.FromScreensMenu(file, balances);
                    WaitFor(() => Rows(list).Count > 0);
                    LedgerKindsTests.ChooseRow(list, r => true);
                    Press(list, "Open");
                    Press(NewRecordKindsTests.Loaded(file, screen), "Reverse Transaction");
                    Press(View(file, screen), "Record");
                    list.Close();
                }

                // Reversing the 693 invoice and the 374 bill clears both control accounts.
                Assert.Equal(new[] { 0m, 0m }, Balances(file, "Trade Debtors", "Trade Creditors"));
                Assert.Equal(new[] { (693m, 0m), (-693m, 0m) }, Database(file).Table<SaleEvent>().OrderBy(s => s.Id).Select(s => (s.TotalAmount, s.BalanceDue)));
                Assert.Equal(new[] { (374m, 0m), (-374m, 0m) }, Database(file).Table<PurchaseEvent>().OrderBy(b => b.Id).Select(b => (b.TotalAmount, b.BalanceDue)));
            }
        }

        [Fact]
        public void A_customer_credit_and_a_supplier_debit_reversed_close_with_their_reversals_and_a_reversal_reversed_owes_what_it_posts()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Customer", "Harbour Cafe");
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies");
                LedgerKindsTests.Changeable(file, false);
                NewRecordKindsTests.Click(file, "SaleInvoice");
                // A customer credit of -693 and a supplier debit of -374.
                LedgerKindsTests.Record(NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView), null, "Catering", null, "Service Income", -693m, "Harbour Cafe");
                Purchase(file, EnterPurchasesFormType.Bill, UIViewType.PurchaseBillView, "-374");
                Reverse(file, "Catering", UIViewType.SaleInvoiceView, null);
                // The reversal itself is reversed, found by its memo.
                Reverse(file, "Reversal of sale 00000001", UIViewType.SaleInvoiceView, null);
                Reverse(file, "Purchase; Dockside Supplies", UIViewType.PurchaseBillView, null);
                Reverse(file, "Reversal of 00000001; Dockside Supplies", UIViewType.PurchaseBillView, null);

                // The reversal of the reversal brings back the -693 credit and the -374 debit.
                Assert.Equal(new[] { -693m, -374m }, Balances(file, "Trade Debtors", "Trade Creditors"));
                // The first credit and its reversal close each other, while the third record owes
                // -693, which is what it posts.
                Assert.Equal(new[] { (-693m, 0m), (693m, 0m), (-693m, -693m) }, Database(file).Table<SaleEvent>().OrderBy(s => s.Id).Select(s => (s.TotalAmount, s.BalanceDue)));
                Assert.Equal(new[] { (-374m, 0m), (374m, 0m), (-374m, -374m) }, Database(file).Table<PurchaseEvent>().OrderBy(b => b.Id).Select(b => (b.TotalAmount, b.BalanceDue)));
            }
        }

        [Fact]
        public void A_supplier_debit_applied_to_an_order_while_transactions_can_t_be_changed_opens_read_only_and_its_reversal_shows_and_takes_off_what_was_applied()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies");
                LedgerKindsTests.Changeable(file, false);
                Purchase(file, EnterPurchasesFormType.Bill, UIViewType.PurchaseBillView, "-44");
                // A debit of -44 and an order of 495, with all 44 applied to the order.
                Purchase(file, EnterPurchasesFormType.Order, UIViewType.PurchaseOrder, "495");
                FromRegister(file, "Bill", "Apply to Purchase");
                PurchasesInventoryTests.Grid(View(file, UIViewType.ApplyPurchaseReturn)).Rows[0].Cells["AppliedAmount"].Value = 44m;
                Press(View(file, UIViewType.ApplyPurchaseReturn), "Record");
                Assert.Equal(new[] { 44m, 0m }, Balances(file, "Deposits Paid", "Trade Creditors"));

                // The settlement DS000001 is reversed as DS000002, with Debit Amount -44.
                Assert.Equal(("DS000002", "Reversal of DS000001; Dockside Supplies", "-44", -44m), Reverse(file, "Dockside Supplies: Debit from 00000001", UIViewType.ApplyPurchaseReturn, "Debit Amount"));
                // Deposits Paid is back to 0, and creditors show the -44 again.
                Assert.Equal(new[] { 0m, -44m }, Balances(file, "Deposits Paid", "Trade Creditors"));
                Assert.Equal(new[] { ("DS000001", 44m), ("DS000002", -44m) }, Database(file).Table<SettlePurchaseReturn>().OrderBy(s => s.Id).Select(s => (s.EventId, s.Lines.Single().Amount.Value)));
                // The debit owes -44 once more.
                Assert.Equal(-44m, Database(file).Table<PurchaseEvent>().Single().BalanceDue);
            }
        }

        [Fact]
        public void The_deposit_payments_of_a_purchase_order_and_a_sale_order_made_a_bill_and_an_invoice_and_their_transfers_from_deposits_offer_no_reversal_nor_change_nor_delete_even_while_transactions_can_be_changed()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies");
                FindAndAgedOpenTests.NewCard(file, "Customer", "Harbour Cafe");
                // Set to false here; each pass below sets it again.
                LedgerKindsTests.Changeable(file, false);
                // A purchase order of 495 with 150 paid today, converted to a bill.
                Purchase(file, EnterPurchasesFormType.Order, UIViewType.PurchaseOrder, "495", "150");
                FromRegister(file, "Order", "Convert to Bill");
                Press(NewRecordKindsTests.Loaded(file, UIViewType.PurchaseBillView), "Record");
                NewRecordKindsTests.Click(file, "SaleInvoice");
                NewRecordKindsTests.Choose(NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView), "Kind", EnterSalesFormType.SaleOrder.ToString());
                var order = NewRecordKindsTests.Loaded(file, UIViewType.SaleOrderView);
                FindAndAgedOpenTests.Pick(order, "Card", "Harbour Cafe");
                // A sale order with a 500 line and 150 paid today, converted to an invoice from
                // the Orders list.
                SaleFreightAndExportTests.AddLine(order, 500m);
                ViewFieldsTests.Field(order, null, "Paid Today").Text = "150";
                Press(order, "Record");
                var register = PurchasesInventoryTests.FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.SalesRegister);
                NewRecordKindsTests.Choose(register, "List Type", "Orders");
                SalesPurchasesReachTests.Choose<IUISalesRegister>(register, r => r.SaleType == "Order");
                Press(register, "Convert to Invoice");
                Press(NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView), "Record");
                file.Reopen();

                // Checked first with transactions unchangeable and then changeable.
                foreach (var changeable in new[] { false, true })
                {
                    LedgerKindsTests.Changeable(file, changeable);
                    // For each: the memo to find, the source code, the screen, and the number
                    // expected. These are the order deposit and its transfer from deposits, for
                    // purchases and then for sales.
                    foreach (var (memo, src, screen, number) in new[] { ("Deposit; 00000001", "CD", UIViewType.PayBill, "CP000001"), ("Transfer from deposits", "CD", UIViewType.PayBill, "00000002"), ("Payment; 00000001", "CR", UIViewType.ReceivePayment, "CR000001"), ("Transfer from deposits", "CR", UIViewType.ReceivePayment, "CR000002") })
                    {
                        var payment = LedgerKindsTests.Found(file, memo, screen, src);
                        Assert.Equal(number, ViewFieldsTests.Field(payment, null, "Event Id").Text);
                        // Neither reversal, change, delete nor auto apply is offered.
                        Assert.DoesNotContain(Buttons(payment), b => b.Text == "Reverse Transaction" || b.Text == "Record" || b.Text == "Delete" || b.Text == "Auto Apply Outstanding Amounts");
                        payment.Close();
                    }
                }
                // The bill owes 495 less 150, which is 345, and the invoice owes 400 after its 150
                // deposit.
                Assert.Equal(new[] { 345m, 400m }, new[] { Database(file).Table<PurchaseEvent>().Single().BalanceDue, Database(file).Table<SaleEvent>().Single().BalanceDue });
            }
        }

        [Fact]
        public void A_sale_order_and_a_purchase_order_holding_a_deposit_are_refused_delete_on_their_screens_and_an_order_with_none_is_deleted()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                FindAndAgedOpenTests.NewCard(file, "Supplier", "Dockside Supplies");
                FindAndAgedOpenTests.NewCard(file, "Customer", "Harbour Cafe");
                // A purchase order holding a 150 deposit.
                Purchase(file, EnterPurchasesFormType.Order, UIViewType.PurchaseOrder, "495", "150");
                // Two sale orders with a 200 line each: one with 60 paid and one with none.
                foreach (var paidToday in new[] { "60", "0" })
                {
                    NewRecordKindsTests.Click(file, "SaleInvoice");
                    NewRecordKindsTests.Choose(NewRecordKindsTests.Loaded(file, UIViewType.SaleInvoiceView), "Kind", EnterSalesFormType.SaleOrder.ToString());
                    var order = NewRecordKindsTests.Loaded(file, UIViewType.SaleOrderView);
                    FindAndAgedOpenTests.Pick(order, "Card", "Harbour Cafe");
                    SaleFreightAndExportTests.AddLine(order, 200m);
                    ViewFieldsTests.Field(order, null, "Paid Today").Text = paidToday;
                    Press(order, "Record");
                }
                file.Reopen();

                // Yes to the delete question and OK to anything else, with every message kept.
                var alert = new PayRunTests.AnsweringAlert(m => m == "Delete this record?" ? DialogResult.Yes : DialogResult.OK);
                file.Presenter.MessageBoxAlert = alert;
                var register = PurchasesInventoryTests.FromCommandCentre(file, CommandCentreTabType.Sales, UIViewType.SalesRegister);
                NewRecordKindsTests.Choose(register, "List Type", "Orders");
                // Ordered by deposit: the order with 60 comes first and is refused, then the one
                // with none is deleted.
                foreach (var id in Database(file).Table<SaleOrder>().OrderByDescending(o => o.AmountPaid).Select(o => o.Id).ToList())
                {
                    SalesPurchasesReachTests.Choose<IUISalesRegister>(register, r => r.Id == id);
                    Press(register, "Open");
                    var order = NewRecordKindsTests.Loaded(file, UIViewType.SaleOrderView);
                    Press(order, "Delete");
                    order.Close();
                }
                // The Command Centre is closed before FromRegister opens the purchases register
                // from it.
                View(file, UIViewType.CommandCentre).Close();
                FromRegister(file, "Order", "Open");
                // The purchase order holding 150 is refused as well.
                Press(NewRecordKindsTests.Loaded(file, UIViewType.PurchaseOrder), "Delete");
                const string Refused = "An order holding a deposit cannot be deleted.";
                // Each delete asks first, and the two orders holding deposits are then refused.
                Assert.Equal(new[] { "Delete this record?", Refused, "Delete this record?", "Delete this record?", Refused }, alert.Messages);
                file.Reopen();
                Assert.Equal(150m, Database(file).Table<PurchaseOrder>().Single().AmountPaid);
                // Only the sale order with 60 paid remains; its total is 220.
                Assert.Equal((220m, 60m), Database(file).Table<SaleOrder>().Select(o => (o.TotalAmount, o.AmountPaid)).Single());
                // The deposits are still held: 150 on purchases and 60 on sales.
                Assert.Equal(new[] { 150m, 60m }, new[] { Database(file).Table<Account>().Single(a => a.Name == "Deposits Paid").CurrentBalance, Database(file).Table<Account>().Single(a => a.Name == "Customer Deposits").CurrentBalance });
            }
        }

        [Fact]
        public void A_purchase_order_to_be_e_mailed_is_sent_from_the_purchases_e_mail_screen_into_the_outbox()
        {
            using (var file = new OpenCompanyFile())
            {
                PurchasesSetup(file);
                EmailedAt(file, "orders@dockside.example");
                // A purchase order with lines of 12 and 18, for card 1.
                var order = NewPurchase(file, UIViewType.PurchaseOrder, 12m, 18m);
                ((EnterPurchasesOrderController)order.Controller).DataRecord.DeliveryStatus = UIDocumentAction.Email;
                // Marked to be e-mailed before Record.
                Press(order, "Record");

                file.Presenter.ShowUIView(UIViewType.PrintPurchasesEmail, EntityInfo.Empty);
                // The filter is then set to Both, so the order is listed whatever its purchase
                // type.
                var email = View(file, UIViewType.PrintPurchasesEmail);
                ((PrintPurchasesEmailController)email.Controller).PrintPurchasesFilter.PurchaseType = PurchaseType.Both;

                // A message of its own replaces the default on the one row.
                var sent = Assert.Single(SendTicked(file, email, 1, "Please find our order attached."));
                Assert.Contains("orders@dockside.example", sent);
                Assert.Contains("Please find our order attached.", sent);
                // Sending clears the order's delivery mark.
                Assert.Equal(DocumentAction.None, Database(file).Table<PurchaseOrder>().Single().DocumentAction);
            }
        }
    }
}
