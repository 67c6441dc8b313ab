/*
 * Tests work the real forms instead of controllers. They find fields by the text of the label
 * beside them, set values or press buttons as a user would, then reopen the file and check the
 * stored rows or the reopened screen. All walks the control tree, and Field finds the control that
 * follows a label in its parent's child order. Press clicks a button found by its text, and View
 * fetches the form the presenter has open for a view type. Several steps rely on helpers from
 * other test classes, including starting the file, choosing items, typing into grid cells and
 * waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.CashTransactions;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>Values the user sets through a screen's fields: those of a record's nested objects and those its controller holds.</summary>
    [Collection("Company file")]
    public class ViewFieldsTests
    {
        private static GenericView View(OpenCompanyFile file, UIViewType viewType)
        {
            // The presenter's open form for the view type is cast to GenericView, and the cast
            // throws if that form is of another type.
            return (GenericView)file.Presenter.GetOpenFormOfType(viewType);
        }

        internal static IEnumerable<Control> All(Control control)
        {
            // The walk is depth-first: each child comes just before its own descendants. The
            // starting control itself is not included.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>The field beside the first label of the text within the group (or screen) of the given title.</summary>
        internal static Control Field(Control view, string group, string label)
        {
            // A null group searches the whole view. Otherwise the search is limited to the first
            // GroupBox whose title matches exactly, and First throws if there is none.
            var scope = group == null ? view : All(view).OfType<GroupBox>().First(g => g.Text == group);
            var caption = All(scope).OfType<Label>().First(l => l.Text == label);
            // The field is taken to be the next child after the label in the parent's order. For
            // example, a label at index 4 yields the control at index 5. The index is out of range
            // if the label is the last child.
            return caption.Parent.Controls[caption.Parent.Controls.GetChildIndex(caption) + 1];
        }

        /// <summary>A click on a date field's tick box, where the user clicks it.</summary>
        internal static void Tick(DateTimePicker picker)
        {
            // OnMouseDown and OnMouseUp are protected, so they are called through reflection, in
            // the order of a real click. The point is 6 pixels from the left edge at half the
            // picker's height.
            foreach (var name in new[] { "OnMouseDown", "OnMouseUp" })
            {
                typeof(Control).GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(picker, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 6, picker.Height / 2, 0) });
            }
        }

        private static void Press(OpenCompanyFile file, UIViewType viewType, string text)
        {
            // Single throws if no button, or more than one button, has this text. PerformClick
            // raises Click as a user's click would.
            All(View(file, viewType)).OfType<Button>().Single(b => b.Text == text).PerformClick();
        }

        [Fact]
        public void A_bank_split_entered_in_the_pay_dialogs_nested_fields_is_recorded_and_shown_on_the_reopened_pay()
        {
            using (var file = new OpenCompanyFile())
            {
                // The presenter's message box alert is replaced before any screen opens.
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var db = ((UIContext)file.Context()).Database;
                // Rows are written straight to the tables with fixed Ids, because the category,
                // card and pay below refer to Ids 1 and 2.
                db.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                db.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Wages" });
                db.Table<WagesPayrollCategory>().Add(new WagesPayrollCategory { Id = 1, Name = "Base Hourly", Type = PayrollCategoryType.Wages, WageType = WagePayrollCategoryType.Hourly, LinkedAccountId = 2 });
                db.Table<Card>().Add(new Card { Id = 1, Type = CardType.Employee, Name = "Jo Smith" });
                db.Save();
                var lines = new List<EmployeePayLine> { new EmployeePayHourlyWagesLine { HourlyWagesPayrollCategoryId = 1, Hours = 8, Amount = 1000 } };
                // A pay of 1000 for 8 hours from the bank account is inserted through the service
                // and then opened by its Id.
                file.Context().CreateService<VALNEVIK.Huxley.API.Services.PayrollAU.IEmployeePaymentEventService>().InsertItem(new EmployeePaymentEvent { EmployeeId = 1, AccountId = 1, PaymentDate = DateTime.Today, Lines = lines });
                // The same EntityInfo is used again after the reopen to show the same pay.
                var pay = new EntityInfo(typeof(UIEmployeePaymentEvent), 1, EditMode.Edit);
                file.Open<PayEmployeeController>(UIViewType.PayEmployees, pay);

                Press(file, UIViewType.PayEmployees, "Banking Details");
                // The banking details dialog is opened from the pay screen's button, and it must
                // be open before its fields can be found.
                var dialog = View(file, UIViewType.PayEmployeeBankingDetails);
                ((ComboBox)Field(dialog, null, "Current Number Of Allocation Accounts")).SelectedItem = NumberOfAllocationAccounts.Two;
                // Choosing Two in the combo box updates the controller's property immediately,
                // with no save.
                Assert.Equal(NumberOfAllocationAccounts.Two, ((BankingDetailsController)dialog.Controller).CurrentNumberOfAllocationAccounts);
                ((CheckBox)Field(dialog, "Payment Allocation1", "Is Empty")).Checked = false;
                // The amount and account number are typed into the fields of the "Payment
                // Allocation1" group.
                Field(dialog, "Payment Allocation1", "Allocation Amount").Text = "40";
                Field(dialog, "Payment Allocation1", "Account Number").Text = "1234";
                // The typed account number reaches BankingDetails, nested inside the record's
                // PaymentAllocation1, straight away.
                Assert.Equal("1234", ((UIEmployeePaymentEventAllocations)dialog.DataRecord).PaymentAllocation1.BankingDetails.AccountNumber);
                // The dialog is recorded before the pay screen, so the allocations are back on the
                // pay when the pay is saved.
                Press(file, UIViewType.PayEmployeeBankingDetails, "Record");
                Press(file, UIViewType.PayEmployees, "Record");

                file.Reopen();
                var stored = ((UIContext)file.Context()).Database.Table<EmployeePaymentEvent>().Single().EmployeePaymentEventAllocations[1];
                // The stored allocation at index 1 holds the typed 40 and "1234".
                Assert.Equal(new object[] { 40m, "1234" }, new object[] { stored.AllocationAmount, stored.BankingDetails.AccountNumber });
                file.Window.Show();
                file.Open<PayEmployeeController>(UIViewType.PayEmployees, pay);
                Press(file, UIViewType.PayEmployees, "Banking Details");
                // The reopened dialog shows the stored account number in the same field.
                Assert.Equal("1234", Field(View(file, UIViewType.PayEmployeeBankingDetails), "Payment Allocation1", "Account Number").Text);
            }
        }

        [Fact]
        public void The_transaction_journals_date_range_changed_in_its_view_changes_the_transactions_listed()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var db = ((UIContext)file.Context()).Database;
                db.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                db.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Interest" });
                db.Save();
                IEnumerable<IValidationResult> results;
                // Two journals dated today and 60 days ago. Each debits the bank account 30 and
                // credits interest 30, so each balances.
                foreach (var entry in new[] { (DateTime.Today, "Now"), (DateTime.Today.AddDays(-60), "Earlier") })
                {
                    file.Context().CreateService<IGeneralAccountingService>().InsertItem(new GeneralJournal { DateOccurred = entry.Item1, Memo = entry.Item2, Lines = { new GeneralJournalLine { AccountId = 1, Amount = 30m }, new GeneralJournalLine { AccountId = 2, Amount = 30m, IsCredit = true } } }, out results);
                }
                file.Open<TransactionJournalController>(UIViewType.TransactionJournal, EntityInfo.Empty);
                var view = View(file, UIViewType.TransactionJournal);
                // Memos are read from the rows' bound items. Distinct is needed because one
                // journal can fill more than one row.
                Func<IEnumerable<string>> listed = () => view.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Select(r => ((UIFindTransactionDebitCreditSummary)r.DataBoundItem).Memo).Distinct();
                // The default range shows only today's journal. The one from 60 days ago falls
                // outside it.
                Assert.Equal(new[] { "Now" }, listed());

                ((DateTimePicker)Field(view, "Journal Filter", "From Date")).Value = DateTime.Today.AddDays(-90);
                // Moving the start back 90 days brings in the earlier journal.
                Assert.Equal(new[] { "Earlier", "Now" }, listed());
                ((DateTimePicker)Field(view, "Journal Filter", "To Date")).Value = DateTime.Today.AddDays(-1);
                // Ending the range yesterday drops today's journal.
                Assert.Equal(new[] { "Earlier" }, listed());
            }
        }

        [Fact]
        public void Fields_that_follow_others_show_what_these_make_them_and_are_recorded_so()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                // The recording alert keeps every message shown, so the refused record's text can
                // be checked.
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                ((UIContext)file.Context()).Database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
                ((UIContext)file.Context()).Database.Save();
                // A bill's totals as its lines are typed, and after a record refused for want of a supplier.
                NewRecordKindsTests.Click(file, "PurchaseBill");
                // The form has loaded once Loaded returns, so its grid and fields can be reached.
                var bill = NewRecordKindsTests.Loaded(file, UIViewType.PurchaseBillView);
                var grid = bill.Controls.OfType<DataGridView>().Single();
                // Two lines of 50 and 41.30. Each line's account and tax code is the first item
                // whose text ends with the given words.
                foreach (var (row, amount) in new[] { (0, "50"), (1, "41.30") })
                {
                    ViewJoinTests.Press(bill, "Add Line");
                    foreach (var (column, text) in new[] { ("Account", "Office Supplies"), ("TaxCode", "Goods and services tax") })
                    {
                        grid.Rows[row].Cells[column].Value = ((DataGridViewComboBoxCell)grid.Rows[row].Cells[column]).Items.Cast<string>().First(c => c.EndsWith(text));
                    }
                    PurchasesInventoryTests.Type(grid, row, "Amount", amount);
                }
                // The subtotal, tax total and balance due are parsed from the bill's fields in
                // that order.
                Func<decimal[]> totals = () => new[] { "Subtotal", "Tax Total", "Balance Due" }.Select(label => decimal.Parse(Field(bill, null, label).Text)).ToArray();
                // The test waits for a subtotal other than zero before comparing, because the
                // totals are updated after the amounts are typed.
                ViewJoinTests.WaitFor(() => totals()[0] != 0);
                // The amounts include tax: 50 + 41.30 = 91.30, and the tax is 91.30 / 11 = 8.30.
                // The balance due equals the subtotal.
                Assert.Equal(new[] { 91.30m, 8.30m, 91.30m }, totals());
                ViewJoinTests.Press(bill, "Record");
                // Recording with no supplier shows exactly one message. The totals are unchanged
                // after the refusal.
                Assert.Equal("Choose a supplier.", alert.Messages.Single());
                Assert.Equal(new[] { 91.30m, 8.30m, 91.30m }, totals());
                // Once a supplier is chosen, the second Record saves the bill.
                NewRecordKindsTests.Choose(bill, "Card", "S1  Dockside Supplies");
                ViewJoinTests.Press(bill, "Record");
                // An account's type as its sub-type makes it.
                var account = ScreenReachTests.FromScreensMenu(file, UIViewType.Account);
                // Picking the CreditCard sub-type sets the account type to Liability. The test
                // waits for the field to change before asserting.
                LedgerKindsTests.Pick((ComboBox)Field(account, null, "Sub Type"), "CreditCard");
                ViewJoinTests.WaitFor(() => Field(account, null, "Account Type").Text == "Liability");
                Assert.Equal("Liability", Field(account, null, "Account Type").Text);
                Field(account, null, "Account Number").Text = "2150";
                Field(account, null, "Account Name").Text = "Store Card";
                ViewJoinTests.Press(account, "Record");
                // PAYG instalments offered yearly once no GST is reported.
                var bas = ScreenReachTests.FromScreensMenu(file, UIViewType.BASInformation);
                // Annual is not offered while GST reporting is on. Setting it to None leaves three
                // choices, Annual among them.
                var payg = (ComboBox)Field(bas, null, "PAYGInstallment Rep Freq");
                Assert.DoesNotContain(VALNEVIK.Huxley.API.Enums.BASPAYGInstallmentRepFreq.Annual, payg.Items.Cast<object>());
                LedgerKindsTests.Pick((ComboBox)Field(bas, null, "GSTReporting Freq"), "None");
                ViewJoinTests.WaitFor(() => payg.Items.Count == 3);
                LedgerKindsTests.Pick(payg, "Annual");
                ViewJoinTests.Press(bas, "Record");

                // After the reopen, the stored bill, the new account and the BAS link options must
                // hold what the fields showed.
                file.Reopen();
                var database = ((UIContext)file.Context()).Database;
                Assert.Equal((91.30m, 8.30m), (database.Table<PurchaseEvent>().Single().Subtotal, database.Table<PurchaseEvent>().Single().TaxTotal));
                Assert.Equal((AccountType.Liability, SubAccountType.CreditCard), (database.Table<Account>().Single(a => a.Name == "Store Card").AccountType, database.Table<Account>().Single(a => a.Name == "Store Card").SubType));
                Assert.Equal(VALNEVIK.Huxley.API.Enums.BASPAYGInstallmentRepFreq.Annual, file.Context().CreateService<VALNEVIK.Huxley.API.Services.Entities.IBASLinkOptionsService>().GetBASLinkOptions().PAYGInstallmentRepFreq);
            }
        }
    }
}
