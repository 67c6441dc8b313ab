/*
 * Integration tests for the purchase workflows, each run against a freshly opened company file.
 * Setup seeds the accounts, the payables default and a supplier. Bill inserts bills through the
 * purchase event service. Each test then drives a controller or the purchase entry context and
 * saves. It then reopens the file and reads the database tables again, which proves the results
 * were persisted rather than only held in memory. Controllers that load asynchronously are polled
 * while Windows Forms messages are pumped. Record stands in for the screen's save by handing a
 * filled-in container to the entry context.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Controllers.Reimburse;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Controllers.ToDoList;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Reimburse;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters;
using VALNEVIK.Huxley.UI.API.Enums;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// Joins the shared "Company file" collection, so these tests never run in parallel with the
    /// other tests that open a company file.
    /// </summary>
    [Collection("Company file")]
    public class PurchaseEntryTests
    {
        /// <summary>
        /// Ids shared by Setup and every test. Account ids and the card id are separate number
        /// spaces, so Payables and Supplier can both be 1.
        /// </summary>
        private const int Payables = 1, Expense = 2, Bank = 3, Supplier = 1;

        /// <summary>Payables, an expense account and a bank account, payables linked; a supplier.</summary>
        internal static CompanyFileDatabase Setup(OpenCompanyFile file)
        {
            // Rows are added straight to the concrete database. They are saved before any service
            // reads them, and the database is returned so a test can add more rows.
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Payables, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
            database.Table<Account>().Add(new Account { Id = Expense, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Freight" });
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = Payables });
            database.Table<Card>().Add(new Card { Id = Supplier, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
            database.Save();
            return database;
        }

        /// <summary>
        /// Inserts one bill for the supplier through the service, with a single expense line, dated
        /// and due on the given date, and returns its stored id. A negative amount gives a supplier
        /// debit, which the refund test relies on.
        /// </summary>
        internal static int Bill(IUIContext session, decimal amount, DateTime date)
        {
            var bills = session.CreateService<IIntPurchaseEventService>();
            var bill = (PurchaseEvent)bills.GetNewItem();
            bill.CardId = Supplier;
            bill.DateOccurred = date;
            bill.DueDate = date;
            bill.Lines.Add(new PurchaseLine { Description = "Freight in", Amount = amount, AccountId = Expense });
            return bills.InsertItem(bill).Id;
        }

        private static PayBillController NewPayment(OpenCompanyFile file, decimal amount)
        {
            var payment = file.Open<PayBillController>(UIViewType.PayBill, new EntityInfo(null, null, EditMode.New));
            // Waits at most 500 rounds of 10 ms, about five seconds, pumping messages so the
            // record can finish loading. If it never loads, the loop simply ends.
            for (var i = 0; i < 500 && !payment.IsDataRecordLoaded; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // The card is set first. The tests then read the payment's lines as the supplier's
            // open bills, for example with Lines.Single() when there is one bill.
            payment.DataRecord.Card = payment.DataRecord.BuildLookup<UICardLookup, ICardLookup>(Supplier);
            payment.DataRecord.BusinessObject.AccountId = Bank;
            payment.DataRecord.AmountPaid = amount;
            return payment;
        }

        private static decimal BalanceDue(OpenCompanyFile file, int billId)
        {
            // Reads the persisted balance of one bill straight from the table, skipping any
            // service or controller cache.
            return ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<PurchaseEvent>().Single(b => b.Id == billId).BalanceDue;
        }

        [Fact]
        public void A_bill_payment_applied_oldest_first_lowers_the_bills_and_the_bank_and_payables_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var older = Bill(file.Context(), 50m, DateTime.Today.AddDays(-10));
                var newer = Bill(file.Context(), 100m, DateTime.Today);

                var payment = NewPayment(file, 80m);
                // Payment 80 against bills of 50 (older) and 100 (newer). The auto-apply is
                // expected to leave nothing over.
                Assert.Equal(0m, payment.AutoApplyPaymentsOnPurchase(80m));
                payment.SaveChanges(new[] { payment.DataRecord });

                file.Reopen();

                // Oldest first: the older bill takes 50 and is cleared; the newer takes the
                // remaining 30, leaving 70 of its 100.
                Assert.Equal(0m, BalanceDue(file, older));
                Assert.Equal(70m, BalanceDue(file, newer));
                var accounts = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>();
                // The bank drops by the 80 paid. Payables were 150 from the two bills, minus 80,
                // giving 70.
                Assert.Equal(-80m, accounts.Single(a => a.Id == Bank).CurrentBalance);
                Assert.Equal(70m, accounts.Single(a => a.Id == Payables).CurrentBalance);

                var stored = file.Context().CreateService<IIntPayBillEventService>().GetAllItems().Single();
                // The first payment from this bank account is numbered CP000001. The next number
                // asked for the same account is CP000002.
                Assert.Equal("CP000001", stored.EventId);
                var reopened = file.Open<PayBillController>(UIViewType.PayBill, new EntityInfo(null, stored.Id, EditMode.Edit));
                Assert.Equal(80m, reopened.DataRecord.AmountPaid);
                // The reopened payment lists its applications in oldest-first order: 50 then 30.
                Assert.Equal(new[] { 50m, 30m }, reopened.DataRecord.Lines.Select(l => l.AppliedAmount).ToArray());
                Assert.Equal("CP000002", file.Context().CreateService<IIntPayBillEventService>().GetNextEventId(Bank));
            }
        }

        [Fact]
        public void A_bill_payment_out_of_balance_or_over_the_amount_owed_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var bill = Bill(file.Context(), 100m, DateTime.Today);

                var payment = NewPayment(file, 100m);
                // Applying only 60 of the 100 paid leaves 40 out of balance, and that save must be
                // refused.
                payment.DataRecord.Lines.Single().AppliedAmount = 60m;
                Assert.Equal(40m, payment.DataRecord.OutOfBalance);
                Assert.ThrowsAny<Exception>(() => payment.SaveChanges(new[] { payment.DataRecord }));

                // Paying and applying 120 against a bill owing 100 is refused as well.
                payment.DataRecord.AmountPaid = 120m;
                payment.DataRecord.Lines.Single().AppliedAmount = 120m;
                Assert.ThrowsAny<Exception>(() => payment.SaveChanges(new[] { payment.DataRecord }));

                // After both refusals the bill still owes 100, and no payment was stored.
                file.Reopen();
                Assert.Equal(100m, BalanceDue(file, bill));
                Assert.Empty(file.Context().CreateService<IIntPayBillEventService>().GetAllItems());
            }
        }

        [Fact]
        public void A_bill_due_is_listed_on_the_to_do_list_and_once_paid_from_it_drops_off_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // Setup gives no cash account default, so the bank is set as one before bills are
                // paid from the to-do list.
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.CashAccount, AccountId = Bank });
                database.Save();
                var due = Bill(file.Context(), 40m, DateTime.Today.AddDays(-3));
                Bill(file.Context(), 25m, DateTime.Today.AddDays(10));

                var payables = OpenPayables(file);
                // Only the bill dated three days ago is listed. The one dated ten days ahead is
                // not.
                var item = payables.DataList.Cast<UIOpenPurchaseItem>().Single();
                Assert.Equal(due, item.Id);
                item.Checked = true;
                Assert.True(payables.PayCheckedBills(payables.CheckedTransactions.ToList(), DateTime.Today));

                file.Reopen();
                Assert.Equal(0m, BalanceDue(file, due));
                // Once the listed bill is paid, the list is empty. The future-dated bill remains
                // unlisted.
                Assert.Empty(OpenPayables(file).DataList.Cast<object>());
            }
        }

        [Fact]
        public void A_customers_job_expenses_are_marked_up_and_reimbursed_and_listed_as_reimbursed_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // The customer uses card id 2 and job 1, so they don't clash with the supplier's
                // card 1.
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<Job>().Add(new Job { Id = 1, Identifier = "J1", Name = "Fit-out", CustomerCardId = 2 });
                database.Save();
                var bills = file.Context().CreateService<IIntPurchaseEventService>();
                var bill = (PurchaseEvent)bills.GetNewItem();
                bill.CardId = Supplier;
                // Only the line tied to the job becomes a reimbursable expense. The "Office" line
                // has no job and is never listed.
                bill.Lines.Add(new PurchaseLine { Description = "Tiles", Amount = 12.37m, AccountId = Expense, JobId = 1 });
                bill.Lines.Add(new PurchaseLine { Description = "Office", Amount = 50m, AccountId = Expense });
                bills.InsertItem(bill);

                var expenses = file.Open<CustomerReimburseController>(UIViewType.CustomerReimburse, new EntityInfo(null, 2, EditMode.Edit));
                var line = expenses.DataList.Single();
                Assert.Equal(12.37m, line.Cost);
                line.Checked = true;
                // Cost 12.37 plus 0 percent, rounded normally to a multiple of 0.05, gives 12.35.
                expenses.MarkupExpenses(new UIMarkup { CalculationMethod = CalculationMethod.Percent, Percent = 0, RoundingMethod = (int)RoundingMethod.MultipleOf, PriceMultipleOf = 0.05m, RoundingDirection = RoundingDirection.Normal });
                Assert.Equal(12.35m, line.ReimburseAmount);
                // Adding 0.50 gives 12.87 from the cost, or 12.85 from 12.35. Either is below
                // 12.95, so rounding down to an amount ending in .95 gives 11.95.
                expenses.MarkupExpenses(new UIMarkup { CalculationMethod = CalculationMethod.Amount, Amount = 0.5m, RoundingMethod = (int)RoundingMethod.EndIn, PriceEndIn = 0.95m, RoundingDirection = RoundingDirection.Down });
                Assert.Equal(11.95m, line.ReimburseAmount);
                expenses.SaveChanges(expenses.DataList);
                // Once saved, the checked expense is reimbursed and leaves the list of expenses
                // still to reimburse.
                Assert.Empty(expenses.DataList);

                file.Reopen();
                var reimbursed = file.Open<CustomerReimburseController>(UIViewType.CustomerReimburse, new EntityInfo(null, 2, EditMode.Edit));
                // Switching to reimbursed expenses and reloading lists the saved line after the
                // file is reopened.
                reimbursed.IsReimbursed = true;
                reimbursed.ResetData();
                Assert.Equal("Tiles", reimbursed.DataList.Single().Description);
            }
        }

        [Fact]
        public void Purchases_to_be_e_mailed_go_to_the_outbox_and_are_marked_sent()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // The supplier's address at index 1 gets the email address that the outbox row is
                // expected to show.
                database.Table<Card>().Single().Addresses[1] = new Address { Email = "orders@dockside.example" };
                database.Single<CompanySettings>().DefaultPurchaseInvoiceEmailSubject = "Our payment advice";
                database.Single<CompanySettings>().IncludePurchaseNumberInEmail = true;
                database.Single<CompanySettings>().DefaultPurchaseInvoiceEmailBody = "Please find the bill attached.";
                database.Save();
                var emailed = Bill(file.Context(), 40m, DateTime.Today);
                Bill(file.Context(), 25m, DateTime.Today);
                // Only this bill is flagged for email. The other bill stays out of the list.
                database.Table<PurchaseEvent>().Single(b => b.Id == emailed).DocumentAction = DocumentAction.Email;
                database.Save();

                var purchases = file.Open<PrintPurchasesEmailController>(UIViewType.PrintPurchasesEmail);
                purchases.PrintPurchasesFilter.PurchaseType = PurchaseType.Both;
                purchases.ResetFormTemplateType();
                purchases.SetFormTemplate();
                // Records the show-message setting for the email print preview, keyed by this
                // company file's GUID.
                UserSettingsStorageHelper.SetShowMessageSetting(MessageOptionType.EmailPrintPreview, purchases.Context.CompanyLicence.DataFileGuid.ToString());
                // Loading without the background worker lets the reset fill the list before the
                // next line reads it.
                purchases.LoadDataOnBackgroundWorker = false;
                purchases.ResetData();
                var row = Assert.Single(purchases.DataList);
                Assert.Equal("orders@dockside.example", row.GridEmailAddress);
                // With IncludePurchaseNumberInEmail on, the subject is "Bill", the purchase
                // number, a semicolon and the default subject.
                Assert.Equal("Bill " + row.PurchaseNumber + "; Our payment advice", row.Subject);
                row.Checked = true;
                Assert.True(purchases.SendEmailsOld(new NotificationHelper(purchases.Context)));
                // Sending writes exactly one .eml file into the "Company Outbox" folder beside the
                // company file, and its text holds the default body.
                var sent = File.ReadAllText(Assert.Single(Directory.GetFiles(System.IO.Path.Combine(file.Folder, "Company Outbox"), "*.eml")));
                Assert.Contains("Please find the bill attached.", sent);

                file.Reopen();
                var bills = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<PurchaseEvent>();
                // Sending clears the bill's email flag, so it is not picked up again.
                Assert.Equal(DocumentAction.None, bills.Single(b => b.Id == emailed).DocumentAction);
            }
        }

        [Fact]
        public void A_supplier_debit_settled_as_a_refund_clears_the_debit_and_banks_the_money_and_no_more_than_the_debit_is_taken()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                // A bill of -30 is a debit the supplier owes back.
                var debit = Bill(file.Context(), -30m, DateTime.Today);

                // The debit's id is passed as the entity info item, so the new refund opens for
                // that supplier with 30 to receive.
                var refund = file.Open<SettleReturnsAndDebitsController>(UIViewType.RefundFromSupplier, new EntityInfo(null, null, EditMode.New, debit));
                Assert.Equal(30m, refund.DataRecord.ReceivedAmount);
                Assert.Equal("Dockside Supplies", refund.DataRecord.Card.CardName);
                refund.DataRecord.BusinessObject.AccountId = Bank;
                // Receiving 31 against a 30 debit is refused. Exactly 30 is then saved.
                refund.DataRecord.ReceivedAmount = 31m;
                Assert.ThrowsAny<Exception>(() => refund.SaveChanges(new[] { refund.DataRecord }));
                refund.DataRecord.ReceivedAmount = 30m;
                refund.SaveChanges(new[] { refund.DataRecord });

                file.Reopen();
                Assert.Equal(0m, BalanceDue(file, debit));
                var accounts = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>();
                // The bank gains 30. Payables go from -30, because of the debit, back to 0.
                Assert.Equal(30m, accounts.Single(a => a.Id == Bank).CurrentBalance);
                Assert.Equal(0m, accounts.Single(a => a.Id == Payables).CurrentBalance);
                var stored = file.Context().CreateService<IIntReceiveRefundEventService>().GetAllItems().Single();
                var reopened = file.Open<SettleReturnsAndDebitsController>(UIViewType.RefundFromSupplier, new EntityInfo(null, stored.Id, EditMode.Edit));
                Assert.Equal(30m, reopened.DataRecord.ReceivedAmount);
                Assert.Equal(debit, reopened.DataRecord.PurchaseEventId);
            }
        }

        /// <summary>
        /// Pumps messages for a fixed 20 rounds, about 200 ms, while the list opens. It then turns
        /// off background loading and resets, so the rows are loaded before it returns.
        /// </summary>
        private static AccountsPayableListController OpenPayables(OpenCompanyFile file)
        {
            var list = file.Open<AccountsPayableListController>(UIViewType.AccountsPayableList);
            for (var i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            list.LoadDataOnBackgroundWorker = false;
            list.ResetData();
            return list;
        }
    
        /// <summary>Records what the screen's container holds through the purchase entry context, as the screen's save does.</summary>
        private static SaveResult Record(EnterPurchaseContext context, IObjectContainer filled)
        {
            // Copies the test's filled-in bill or quote into the container the context asks for.
            // The bill branch checks both casts, but the quote branch casts filled directly, so a
            // quote container must be passed whenever the context fills a quote.
            Action<IUISetContainerContextsArgs> fill = args =>
            {
                var bill = args.Container as PurchaseBillContainer;
                var from = filled as PurchaseBillContainer;
                if (bill != null && from != null)
                {
                    bill.PurchaseEvent = from.PurchaseEvent;
                    bill.ResetParameters = from.ResetParameters;
                    bill.PaidToday = from.PaidToday;
                    bill.IsBankAccount = from.IsBankAccount;
                    bill.BankAccountId = from.BankAccountId;
                }
                var quote = args.Container as PurchaseQuoteContainer;
                if (quote != null)
                {
                    quote.PurchaseQuote = ((PurchaseQuoteContainer)filled).PurchaseQuote;
                }
            };
            // The handler is attached only around this call and removed in finally. A context
            // reused across several Record calls, as in the duplicate-number test, would otherwise
            // copy older containers too.
            context.SetContainerContents += fill;
            try
            {
                return context.ProcessContainerObject();
            }
            finally
            {
                context.SetContainerContents -= fill;
            }
        }

        [Fact]
        public void A_bill_entered_with_a_payment_made_now_is_kept_lowers_the_bank_and_is_listed_with_what_is_still_owed()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var context = new EnterPurchaseContext(file.Context()) { FormType = EnterPurchasesFormType.Bill };
                // A new bill container for the supplier in the Service layout. The bill is filled
                // in directly, as the screen would do.
                var container = (PurchaseBillContainer)context.GetCompositeObjectNewPurchaseBillContainer(new PurchaseEventResetParameters { CardId = Supplier, SessionLayout = LayoutType.Service });
                var bill = (PurchaseEvent)container.PurchaseEvent;
                bill.DateOccurred = DateTime.Today;
                bill.SupplierInvoiceNumber = "INV-77";
                bill.Lines.Add(new PurchaseLine { Description = "Freight in", Amount = 110m, AccountId = Expense });
                // Bill 110 with 50 paid now from the bank.
                container.PaidToday = 50m;
                container.IsBankAccount = true;
                container.BankAccountId = Bank;

                var saved = Record(context, container);
                Assert.True(saved.SaveSuccess);
                Assert.NotEqual(0, context.SavedId);

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var stored = database.Table<PurchaseEvent>().Single();
                Assert.Equal(context.SavedId, stored.Id);
                Assert.Equal("INV-77", stored.SupplierInvoiceNumber);
                Assert.Equal(110m, stored.TotalAmount);
                // Balance due is 110 - 50 = 60. The bank is -50 and the expense is 110. Payables
                // hold only the unpaid 60.
                Assert.Equal(60m, stored.BalanceDue);
                Assert.Equal(-50m, database.Table<Account>().Single(a => a.Id == Bank).CurrentBalance);
                Assert.Equal(110m, database.Table<Account>().Single(a => a.Id == Expense).CurrentBalance);
                Assert.Equal(60m, database.Table<Account>().Single(a => a.Id == Payables).CurrentBalance);
            }
        }

        [Fact]
        public void A_quote_made_a_bill_carries_its_lines_and_supplier_and_is_deleted_when_the_preferences_say_so()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // With DeletePOQuote on, a quote turned into a bill is expected to be deleted.
                database.Single<CompanySettings>().DeletePOQuote = true;
                database.Save();
                var quotes = new EnterPurchaseContext(file.Context()) { FormType = EnterPurchasesFormType.Quote };
                var quoteContainer = (PurchaseQuoteContainer)quotes.GetCompositeObjectNewPurchaseQuoteContainer(new PurchaseQuoteResetParameters { CardId = Supplier });
                var quote = (PurchaseQuote)quoteContainer.PurchaseQuote;
                quote.DateOccurred = DateTime.Today;
                quote.Lines.Add(new PurchaseLine { Description = "Pallets", Amount = 80m, AccountId = Expense });
                Assert.True(Record(quotes, quoteContainer).SaveSuccess);
                var quoteId = quotes.SavedId;
                // Saving a quote posts nothing, so the expense account stays at 0.
                Assert.Equal(0m, database.Table<Account>().Single(a => a.Id == Expense).CurrentBalance);

                var bills = new EnterPurchaseContext(file.Context()) { FormType = EnterPurchasesFormType.Bill };
                // LoadFromQuote with the quote's saved id builds the bill from the quote, copying
                // its supplier and lines.
                var billContainer = (PurchaseBillContainer)bills.GetCompositeObjectNewPurchaseBillContainer(new PurchaseEventResetParameters { CardId = Supplier, PurchaseBillLoadAction = PurchaseBillLoadAction.LoadFromQuote, ReferenceId = quoteId });
                Assert.Equal(Supplier, billContainer.PurchaseEvent.CardId);
                Assert.Equal("Pallets", ((PurchaseEvent)billContainer.PurchaseEvent).Lines.Single().Description);
                Assert.True(Record(bills, billContainer).SaveSuccess);

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                Assert.Equal(80m, database.Table<PurchaseEvent>().Single().TotalAmount);
                Assert.Equal(80m, database.Table<Account>().Single(a => a.Id == Expense).CurrentBalance);
                // After reopening, the bill holds the 80, the expense is posted, and no quote is
                // left.
                Assert.Empty(database.Table<PurchaseQuote>());
            }
        }

        [Fact]
        public void The_bill_screen_opens_a_new_bill_and_an_existing_one_with_its_lines()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var billId = Bill(file.Context(), 45m, DateTime.Today);

                // The screen is started with its own entry context in edit mode on the stored bill
                // id. It is polled up to about five seconds until the record loads.
                var screen = new EnterPurchasesBillController { LoadDataOnBackgroundWorker = false };
                screen.InitializeController(new EnterPurchaseContext(file.Context()) { FormType = EnterPurchasesFormType.Bill }, new EntityInfo(null, billId, EditMode.Edit));
                for (var i = 0; i < 500 && !screen.IsDataRecordLoaded; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Assert.NotNull(screen.DataRecord);
                Assert.Equal(billId, screen.DataRecord.Id);
                Assert.Equal("Freight in", screen.DataRecord.Lines.Single().Description);
                Assert.Equal(45m, screen.DataRecord.Lines.Single().Amount);
            }
        }

        [Fact]
        public void A_bill_entered_on_its_screen_is_kept_and_owed_to_the_supplier_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var screen = new EnterPurchasesBillController { LoadDataOnBackgroundWorker = false };
                screen.InitializeController(new EnterPurchaseContext(file.Context()) { FormType = EnterPurchasesFormType.Bill }, new EntityInfo(null, null, EditMode.New));
                for (var i = 0; i < 500 && !screen.IsDataRecordLoaded; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                screen.DataRecord.BusinessObject.CardId = Supplier;
                // The card id is set on the business object and also selected on the screen.
                screen.SetSelectedCard(Supplier);
                // A new bill takes the company's default purchase layout (Service).
                Assert.Equal(LayoutType.Service, screen.DataRecord.EnterPurchasesLayoutType);
                screen.DataRecord.SupplierInvoiceNumber = "D-1";
                var line = (VALNEVIK.Huxley.UI.Model.Facades.Events.UIEnterPurchasesLine)screen.AddNewLine(EnterPurchasesLineTypes.Transaction);
                line.Description = "Crates";
                line.BusinessObject.AccountId = Expense;
                line.Amount = 75m;
                screen.SaveChanges(new[] { screen.DataRecord });

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var bill = database.Table<PurchaseEvent>().Single();
                Assert.Equal(Supplier, bill.CardId);
                Assert.Equal("D-1", bill.SupplierInvoiceNumber);
                Assert.Equal(75m, bill.TotalAmount);
                Assert.Equal("Crates", bill.Lines.Single().Description);
                Assert.Equal(75m, database.Table<Account>().Single(a => a.Id == Payables).CurrentBalance);
            }
        }

        [Fact]
        public void A_quote_entered_on_its_screen_is_kept_without_posting_anything()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var screen = new EnterPurchasesQuoteController { LoadDataOnBackgroundWorker = false };
                screen.InitializeController(new EnterPurchaseContext(file.Context()) { FormType = EnterPurchasesFormType.Quote }, new EntityInfo(null, null, EditMode.New));
                for (var i = 0; i < 500 && !screen.IsDataRecordLoaded; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                screen.DataRecord.BusinessObject.CardId = Supplier;
                screen.SetSelectedCard(Supplier);
                // The quote's layout is set to Standard explicitly instead of relying on the
                // default.
                screen.DataRecord.EnterPurchasesLayoutType = LayoutType.Standard;
                var line = (VALNEVIK.Huxley.UI.Model.Facades.Events.UIEnterPurchasesLine)screen.AddNewLine(EnterPurchasesLineTypes.Transaction);
                line.Description = "Shelving";
                line.BusinessObject.AccountId = Expense;
                line.Amount = 240m;
                screen.SaveChanges(new[] { screen.DataRecord });

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var quote = database.Table<PurchaseQuote>().Single();
                Assert.Equal(Supplier, quote.CardId);
                Assert.Equal(240m, quote.TotalAmount);
                // A quote creates no bill and leaves payables at 0.
                Assert.Empty(database.Table<PurchaseEvent>());
                Assert.Equal(0m, database.Table<Account>().Single(a => a.Id == Payables).CurrentBalance);
            }
        }

        [Fact]
        public void An_open_sale_order_is_on_the_to_do_tab_and_recorded_there_becomes_an_invoice()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = Setup(file);
                // Local account ids 10 and 11 and card 2 keep clear of Setup's accounts 1 to 3 and
                // card 1.
                const int Receivables = 10, Income = 11, Customer = 2;
                database.Table<Account>().Add(new Account { Id = Receivables, AccountType = AccountType.Asset, AccountNumber = "1200", Name = "Trade Debtors" });
                database.Table<Account>().Add(new Account { Id = Income, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsReceivable, AccountId = Receivables });
                database.Table<Card>().Add(new Card { Id = Customer, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Save();
                var orders = file.Context().CreateService<VALNEVIK.Huxley.API.Services.Accounting.IIntSaleOrderService>();
                var order = (SaleOrder)orders.GetNewItem();
                order.CardId = Customer;
                order.DateOccurred = DateTime.Today.AddDays(-3);
                order.Lines.Add(new SaleLine { Description = "Catering", Amount = 150m, AccountId = Income });
                var orderId = orders.InsertItem(order).Id;

                using (var list = file.Open<SaleOrdersListController>(UIViewType.SaleOrdersList))
                {
                    // The list loads asynchronously, so this waits until it has a row, up to about
                    // five seconds.
                    for (var i = 0; i < 500 && list.DataList.Count == 0; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                    var row = list.DataList.Single();
                    Assert.Equal(orderId, row.Id);
                    Assert.Equal("Harbour Cafe", row.CardName);
                    Assert.Equal(150m, row.BalanceDue);
                    // Recording with today's date turns the order, dated three days back, into an
                    // invoice dated today.
                    Assert.True(list.RecordOrdersAsActual(row, DateTime.Today));
                }

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The order is gone once recorded. One invoice holds its card and the 150.
                Assert.Empty(database.Table<SaleOrder>());
                var invoice = database.Table<SaleEvent>().Single();
                Assert.Equal(Customer, invoice.CardId);
                Assert.Equal(150m, invoice.TotalAmount);
                Assert.Equal(DateTime.Today, invoice.DateOccurred.Date);
            }
        }

        [Fact]
        public void An_open_purchase_order_is_on_the_to_do_tab_and_recorded_there_becomes_a_bill_owed_to_the_supplier()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var orders = file.Context().CreateService<VALNEVIK.Huxley.API.Services.Accounting.IIntPurchaseOrderService>();
                var order = (PurchaseOrder)orders.GetNewItem();
                order.CardId = Supplier;
                order.DateOccurred = DateTime.Today.AddDays(-5);
                order.Lines.Add(new PurchaseLine { Description = "Pallet wrap", Amount = 90m, AccountId = Expense });
                var orderId = orders.InsertItem(order).Id;

                using (var list = file.Open<PurchaseOrdersListController>(UIViewType.PurchaseOrdersList))
                {
                    for (var i = 0; i < 500 && list.DataList.Count == 0; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                    var row = list.DataList.Single();
                    Assert.Equal(orderId, row.Id);
                    Assert.Equal("Dockside Supplies", row.CardName);
                    Assert.Equal(90m, row.BalanceDue);
                    // Recording the order as a bill with today's date converts it.
                    Assert.True(list.RecordOrderAsBill(row, DateTime.Today));
                }

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var bill = database.Table<PurchaseEvent>().Single();
                Assert.Equal(Supplier, bill.CardId);
                Assert.Equal(90m, bill.TotalAmount);
                // The order is removed. The bill is dated today, not five days back, and payables
                // rise by its 90.
                Assert.Empty(database.Table<PurchaseOrder>());
                Assert.Equal(DateTime.Today, bill.DateOccurred.Date);
                Assert.Equal(90m, database.Table<Account>().Single(a => a.Id == Payables).CurrentBalance);
            }
        }

        /// <summary>
        /// Builds an unsaved bill container for the supplier, dated today, with one expense line.
        /// Callers add any payment and then Record it.
        /// </summary>
        private static PurchaseBillContainer NewBill(EnterPurchaseContext context, string supplierInvoiceNumber, decimal amount)
        {
            var container = (PurchaseBillContainer)context.GetCompositeObjectNewPurchaseBillContainer(new PurchaseEventResetParameters { CardId = Supplier, SessionLayout = LayoutType.Service });
            var bill = (PurchaseEvent)container.PurchaseEvent;
            bill.DateOccurred = DateTime.Today;
            bill.SupplierInvoiceNumber = supplierInvoiceNumber;
            bill.Lines.Add(new PurchaseLine { Description = "Freight in", Amount = amount, AccountId = Expense });
            return container;
        }

        [Fact]
        public void A_supplier_invoice_number_already_used_asks_first_and_a_payment_now_over_the_bill_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var context = new EnterPurchaseContext(file.Context()) { FormType = EnterPurchasesFormType.Bill };
                Assert.True(Record(context, NewBill(context, "INV-9", 40m)).SaveSuccess);

                var asked = 0;
                var proceed = false;
                // Counts each prompt and requires at least one warning. Whether the save goes on
                // depends on the current value of proceed.
                context.ProcessValidationMessages += messages =>
                {
                    asked++;
                    Assert.Contains(messages.ValidationMessages, r => r.Severity == VALNEVIK.Huxley.API.Core.Validation.Severity.Warning);
                    messages.Proceed = proceed;
                };
                // "inv-9 " differs from "INV-9" only in case and a trailing space, yet the warning
                // is raised once. Declining it makes the save fail, and only the first bill
                // remains.
                Assert.False(Record(context, NewBill(context, "inv-9 ", 55m)).SaveSuccess);
                Assert.Equal(1, asked);
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                Assert.Single(database.Table<PurchaseEvent>());

                proceed = true;
                // The same number is saved once the prompt is accepted, giving a second bill.
                Assert.True(Record(context, NewBill(context, "INV-9", 55m)).SaveSuccess);
                Assert.Equal(2, asked);
                Assert.Equal(2, database.Table<PurchaseEvent>().Count);

                // Paying 31 now on a 30 bill must throw. No bill is added, and the bank stays at 0
                // because no earlier bill paid anything.
                var overpaid = NewBill(context, "INV-10", 30m);
                overpaid.PaidToday = 31m;
                overpaid.IsBankAccount = true;
                overpaid.BankAccountId = Bank;
                Assert.ThrowsAny<Exception>(() => Record(context, overpaid));
                Assert.Equal(2, database.Table<PurchaseEvent>().Count);
                Assert.Equal(0m, database.Table<Account>().Single(a => a.Id == Bank).CurrentBalance);
            }
        }
}
}
