/*
 * Checks that screens take their account and card from drop-downs, store them and show them again.
 * It also checks that the pay superannuation screen offers super by its date range and pays it
 * from the chosen account. NoAlert answers every message, and Token supplies an unexpired session
 * for the super payment service. PaySuper builds a payroll file and runs one weekly pay, then
 * opens the screen, gives the same alert to the presenter and to the controller's private alert
 * field, and stores a sign-in result. The tests change fields through the view's controls and then
 * read the controller, the grid or the reopened file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AR.Common.oAuth;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.OAuth;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class ViewLookupTests
    {
        /// <summary>Answers No to every question and keeps what it was told.</summary>
        private sealed class NoAlert : IMessageBoxAlert
        {
            public List<string> Messages { get; } = new List<string>();
            /// <summary>
            /// Every overload passes its message to No, so whichever Show the screens call, the
            /// text is kept (null included) and DialogResult.No comes back.
            /// </summary>
            public DialogResult Show(MessageBoxAlertType messageType = MessageBoxAlertType.Information, string message = null, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK, string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) => No(message);
            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) => No(message);
            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons, string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) => No(message);
            public DialogResult ShowErrorMessage(string message) => No(message);
            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) => No(message);
            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) => No(message);
            private DialogResult No(string message) { Messages.Add(message); return DialogResult.No; }
        }

        /// <summary>
        /// PaySuper sets only SessionToken and ExpiryUtc; RefreshToken stays null.
        /// </summary>
        private sealed class Token : IAccessToken
        {
            public string SessionToken { get; set; }
            public string RefreshToken { get; set; }
            public DateTime ExpiryUtc { get; set; }
            /// <summary>
            /// The token counts as expired once its expiry is at or before the current UTC time, so
            /// one made to expire an hour ahead is valid for the whole test.
            /// </summary>
            public bool HasExpired => ExpiryUtc <= DateTime.UtcNow;
        }

        private static GenericView View(OpenCompanyFile file, UIViewType viewType) => (GenericView)file.Presenter.GetOpenFormOfType(viewType);

        /// <summary>The field the view shows beside the label.</summary>
        private static T Field<T>(GenericView view, string label) where T : Control
        {
            // Finds the single TableLayoutPanel inside the view's panels and takes the control
            // after the label in Controls order. The cast to T throws if that control is of
            // another type.
            var fields = view.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<TableLayoutPanel>()).Single().Controls.Cast<Control>().ToList();
            return (T)fields[fields.FindIndex(c => c is Label && c.Text == label) + 1];
        }

        /// <summary>
        /// Selects by the item's shown text; an unmatched text yields index -1 and no selection.
        /// </summary>
        private static void Choose(ComboBox dropDown, string text) => dropDown.SelectedIndex = dropDown.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == text);

        /// <summary>
        /// Exactly one button captioned Record must sit directly in a FlowLayoutPanel on the view.
        /// </summary>
        private static void Record(GenericView view) => view.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == "Record").PerformClick();

        /// <summary>
        /// Account and card are picked through the drop-downs and the line is built in code. After
        /// Reopen the stored payment is opened in edit mode to check that the drop-downs show the
        /// same choices.
        /// </summary>
        [Fact]
        public void Spend_money_takes_its_account_and_card_from_the_views_drop_downs_and_shows_them_when_reopened()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Rent" });
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Supplier, CardID = "S1", CompanyName = "Dockside Supplies", Name = "Dockside Supplies" });
                database.Save();
                file.Window.Show();
                file.Presenter.MessageBoxAlert = new NoAlert();
                var spend = file.Open<SpendMoneyController>(UIViewType.SpendMoney, new EntityInfo(EditMode.New));
                var view = View(file, UIViewType.SpendMoney);
                Choose(Field<ComboBox>(view, "Account"), "1-1110  Cheque Account");
                Choose(Field<ComboBox>(view, "Card"), "S1  Dockside Supplies");
                spend.DataRecord.PaidAmount = 50m;
                // The line gets its parent event before it joins the lines list, and then its
                // account and amount are set. The 50 matches the paid amount.
                var line = new UICashPaymentEventLine(new CashPaymentLine());
                line.InjectParentUIEvent(spend.DataRecord);
                spend.DataRecord.Lines.Add(line);
                line.Account = new VALNEVIK.Huxley.UI.Model.Facades.Accounts.UIAccount(database.Table<Account>().Single(a => a.Id == 2));
                line.Amount = 50m;
                Record(view);
                Assert.True(view.IsDisposed);

                file.Reopen();
                // The stored payment is read through the service after reopening, and its id opens
                // the screen in edit mode.
                var stored = file.Context().CreateService<IIntCashPaymentEventService>().GetAllItems().Single();
                file.Open<SpendMoneyController>(UIViewType.SpendMoney, new EntityInfo(null, stored.Id, EditMode.Edit));
                view = View(file, UIViewType.SpendMoney);
                Assert.Equal("1-1110  Cheque Account", Field<ComboBox>(view, "Account").Text);
                Assert.Equal("S1  Dockside Supplies", Field<ComboBox>(view, "Card").Text);
            }
        }

        /// <summary>The pay superannuation screen opened by the presenter on a payroll file with one weekly pay's $120 of super, signed in to the super payment service.</summary>
        private static PaySuperannuationController PaySuper(OpenCompanyFile file, NoAlert alert)
        {
            // Payroll seeds the payroll file. A bank account with id 6 and a super fund are added,
            // and the single employee's payroll details point at that fund.
            var db = PayRunTests.Payroll(file);
            db.Table<Account>().Add(new Account { Id = 6, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
            db.Table<SuperannuationFund>().Add(new SuperannuationFund { Id = 1, Description = "Good Super Fund" });
            db.Table<EmployeePayrollDetails>().Single().SuperannuationFundId = 1;
            db.Save();
            var payRun = new PayRunContext(file.Context());
            payRun.StartPayRun(PayRunTests.Parameters(EmployeePaymentFrequency.Weekly), null);
            // Assert.Empty requires the collection returned by ExecutePayRun to be empty, so setup
            // stops here otherwise.
            Assert.Empty(payRun.ExecutePayRun(payRun.GetContainerObject().EmployeePaymentTemplates, DateTime.Now, null, Guid.Empty, true));
            file.Window.Show();
            file.Presenter.MessageBoxAlert = alert;
            var screen = file.Open<PaySuperannuationController>(UIViewType.PaySuperannuation, new EntityInfo(EditMode.New));
            // The controller keeps its own private _messageBoxAlert, so the same alert is written
            // into it by reflection. GetField returns null if no such field exists, and SetValue
            // then throws.
            typeof(PaySuperannuationController).GetField("_messageBoxAlert", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, alert);
            // Stores a sign-in result for the super payment service in the screen's context,
            // holding a session token that is valid for an hour.
            screen.Context.SetOAuthResult(OAuthResource.MSuperService, new AuthenticationResult(new Token { SessionToken = "session", ExpiryUtc = DateTime.UtcNow.AddHours(1) }));
            return screen;
        }

        /// <summary>
        /// The drop-down starts on the cheque account, but the payment is made from account 1
        /// picked in it. The stored payment should carry account 1 and a single line paying the 120
        /// of super, and account 1's balance is expected at -1020.
        /// </summary>
        [Fact]
        public void Pay_superannuation_is_paid_from_the_account_picked_in_its_drop_down_the_first_bank_account_being_offered()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new NoAlert();
                var screen = PaySuper(file, alert);
                var view = View(file, UIViewType.PaySuperannuation);
                var account = Field<ComboBox>(view, "Account");
                Assert.Equal("1-1110  Cheque Account", account.Text);
                Choose(account, "1-1000  Account 1");
                // Moving Dated From to 30 days before payday brings the pay into range, so the
                // grid gets a row to tick.
                Field<DateTimePicker>(view, "Dated From").Value = PayRunTests.Payday.AddDays(-30);
                // Ticking the first row's Checked cell chooses that super line for payment.
                view.Controls.OfType<DataGridView>().Single().Rows[0].Cells["Checked"].Value = true;
                Record(view);
                Assert.True(view.IsDisposed);

                file.Reopen();
                var payment = file.Context().CreateService<IIntPaySuperannuationEventService>().GetAllItems().Single();
                Assert.Equal(new object[] { 1, 120m }, new object[] { payment.AccountId, payment.Lines.Single().Amount.Value });
                // The database is reached by casting the context to UIContext.
                Assert.Equal(-1020m, ((UIContext)file.Context()).Database.Table<Account>().Single(a => a.Id == 1).CurrentBalance);
            }
        }

        /// <summary>
        /// The default range offers nothing. Moving Dated From back to 30 days before payday shows
        /// the 120 line, and moving Dated To to the day before payday drops it, so a change to
        /// either field reloads the offered lines.
        /// </summary>
        [Fact]
        public void Changing_the_date_range_in_the_view_changes_the_super_offered()
        {
            using (var file = new OpenCompanyFile())
            {
                var screen = PaySuper(file, new NoAlert());
                var view = View(file, UIViewType.PaySuperannuation);
                var grid = view.Controls.OfType<DataGridView>().Single();
                Assert.Empty(screen.PaySuperannuationEventLines);
                Field<DateTimePicker>(view, "Dated From").Value = PayRunTests.Payday.AddDays(-30);
                // Reads the grid cell, so the change is checked as the view shows it and not only
                // in the controller.
                Assert.Equal(120m, grid.Rows.Cast<DataGridViewRow>().Single().Cells["Amount"].Value);
                Field<DateTimePicker>(view, "Dated To").Value = PayRunTests.Payday.AddDays(-1);
                Assert.Empty(screen.PaySuperannuationEventLines);
                // Both the controller's lines and the grid's rows must be empty once the To date
                // is moved before payday.
                Assert.Equal(0, grid.Rows.Count);
            }
        }
    }
}
