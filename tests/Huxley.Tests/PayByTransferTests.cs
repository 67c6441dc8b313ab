/*
 * Drives an employee's pay by bank transfer through the real views, from start to finish. It adds
 * a bank-file cheque account and an electronic clearing account to the file made by
 * PayrollJobsTests.Setup. It enters a BSB and account details on the employee card's payment part,
 * processes a week's pay, and prepares the electronic payment with a bank file. Views are found
 * and pressed through the ViewJoinTests helpers brought in by the static using. After a reopen it
 * checks the stored pay, the cheque account payment linked to it, the bank file line, both account
 * balances and the card's payment method.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.App.Views;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class PayByTransferTests
    {
        [Fact]
        public void An_employee_given_a_bank_account_on_the_card_is_paid_by_transfer_from_the_clearing_account_with_the_bank_file_of_prepare_electronic_payments()
        {
            using (var file = new OpenCompanyFile())
            {
                var db = PayrollJobsTests.Setup(file);
                // A bank account that makes bank files, and the electronic clearing account linked.
                db.Table<Account>().Add(new Account { Id = 6, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account", CreateBankFile = true, BankCode = "BNK", CompanyTradingName = "Harbour Traders", BankAccountName = "Harbour Traders", BankAccountNumber = "123456", BankNumber = "062-000", DirectEntryUserId = "301500" });
                // Account 7 becomes the Electronic default account, so the pay recorded later is
                // taken from it; AccountId 7 on the stored pay is asserted after the reopen.
                db.Table<Account>().Add(new Account { Id = 7, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1180", Name = "Electronic Clearing Account" });
                db.Table<DefaultAccount>().Single(d => d.SettingType == DefaultAccountSettingType.Electronic).AccountId = 7;
                db.Save();
                // Answers OK to every message and keeps each one, so the BSB refusal and the
                // no-payment refusal can be read back from Messages.
                var alert = new PayRunTests.AnsweringAlert(m => DialogResult.OK);
                file.Presenter.MessageBoxAlert = alert;
                Press(TimeBillingSalesTests.OpenCard(file, "Ann Hour"), "Payment Details");
                var details = View(file, UIViewType.CardPaymentDetailsEmployee);
                var method = (ComboBox)ViewFieldsTests.Field(details, null, "Payment Method");
                // The part shows how the employee is paid (no other field of the card, nor its lines), the choices by the text its controller gives them.
                Assert.DoesNotContain(ViewFieldsTests.All(details), c => c is DataGridView || c is Label && c.Text == "Name");
                Assert.Equal(new[] { "Cheque", "Electronic", "Cash" }, method.Items.Cast<object>().Select(method.GetItemText));
                LedgerKindsTests.Pick(method, "Electronic");
                // Five digits break the BSB rule, and the exact alert text is asserted after
                // Record. Only then is a six-digit hyphenated BSB entered and recorded.
                ViewFieldsTests.Field(details, "Bank Account1", "Bank Number").Text = "06200";
                ViewFieldsTests.Field(details, "Bank Account1", "Account Number").Text = "12345678";
                ViewFieldsTests.Field(details, "Bank Account1", "Account Name").Text = "A Hour";
                Press(details, "Record");
                Assert.Equal("Enter the BSB of the bank account as six digits.", alert.Messages.Single());
                ViewFieldsTests.Field(details, "Bank Account1", "Bank Number").Text = "062-001";
                Press(details, "Record");

                PayrollReachTests.ProcessPayroll(file);
                var parameters = (UIPayRunParameters)View(file, UIViewType.ProcessPayroll_SelectPayPeriod).DataRecord;
                // The week's pay, paid a week ahead.
                var ahead = System.DateTime.Today.AddDays(7);
                // The payment date is seven days after the period end, so the payments screen can
                // be shown to default its date to the pay date rather than to today.
                parameters.PaymentDate = ahead;
                parameters.PayPeriodEnd = System.DateTime.Today;
                parameters.PayPeriodStart = System.DateTime.Today.AddDays(-6);
                // The program's own message box (given to the employees' pay as it opens) asks whether to record the pay; its first button, Record, answers it.
                file.Presenter.MessageBoxAlert = new MessageBoxAlert();
                // A Windows Forms timer ticks on the UI thread, even while a modal box runs its
                // own message loop. Every 20 ms it looks for a visible modal form that is not a
                // GenericView and clicks its first button. It stops once it finds one, so later
                // modal forms are left alone.
                var answer = new Timer { Interval = 20 };
                answer.Tick += (s, e) =>
                {
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && !(f is GenericView));
                    if (box == null) return;
                    answer.Stop();
                    StartUsersDataReachTests.Descendants(box).OfType<Button>().First().PerformClick();
                };
                // Started before the press because that press shows the modal box and does not
                // return until the box is answered.
                answer.Start();
                Press(View(file, UIViewType.ProcessPayroll_SelectPayPeriod), "Record");
                Press(View(file, UIViewType.ProcessPayroll_SelectEditEmployeesPay), "Record");
                // The answering alert is put back so that the refusal on the payments screen lands
                // in its Messages.
                file.Presenter.MessageBoxAlert = alert;
                Press(View(file, UIViewType.ProcessPayroll_ProcessPayments), "Launch Prepare Electronic Payments");
                var payments = View(file, UIViewType.ProcessPayment_PrepareElectronicPayments);
                var grid = payments.Controls.OfType<DataGridView>().Single();
                Assert.Equal(new[] { 1012m }, grid.Rows.Cast<DataGridViewRow>().Select(r => ((UIPrepareElectronicPaymentSummary)r.DataBoundItem).Amount));
                // Opened on the pay date, listing up to it: dated today it lists nothing, and the pay again on the pay date.
                var date = (DateTimePicker)ViewFieldsTests.Field(payments, null, "Date Occurred");
                Assert.Equal(ahead, date.Value.Date);
                date.Value = System.DateTime.Today;
                Assert.Equal(0, grid.Rows.Count);
                date.Value = ahead;
                Assert.Equal(1, grid.Rows.Count);
                Assert.Equal(VALNEVIK.Huxley.Presentation.API.PresentationEntities.SelectedPaymentType.ElectronicPayment, ((ComboBox)ViewFieldsTests.Field(payments, null, "Payment Type Selected")).SelectedItem);
                LedgerKindsTests.Pick((ComboBox)ViewFieldsTests.Field(payments, null, "Account"), "Cheque Account");
                // The row is ticked while the bank file path is typed, then unticked, so the first
                // Record has no payment selected and is refused. Ticking it again lets the second
                // Record go through.
                grid.Rows[0].Cells["RemittanceCheckState"].Value = true;
                var bankFile = Path.Combine(file.Folder, "pays.txt");
                ViewFieldsTests.Field(payments, null, "Bank File").Text = bankFile;
                grid.Rows[0].Cells["RemittanceCheckState"].Value = false;
                Press(payments, "Record");
                Assert.Equal("Select at least one payment to pay.", alert.Messages.Last());
                grid.Rows[0].Cells["RemittanceCheckState"].Value = true;
                Press(payments, "Record");

                file.Reopen();
                // Read after reopening, so each value below is what was saved and not what the
                // views held.
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var pay = database.Table<EmployeePaymentEvent>().Single(p => p.EmployeeId == 2);
                Assert.Equal(7, pay.AccountId);
                Assert.Equal(ahead, database.Table<CashPayment>().Single(p => p.AccountId == 6).DateOccurred.Date);
                Assert.Equal(pay.Id, database.Table<CashPayment>().Single(p => p.AccountId == 6).Lines.OfType<ICashPaymentEventElectronicPaymentFromEmployeePaymentLine>().Single().EmployeePaymentEventId);
                // The bank file's second line carries the employee's BSB, account number, name and
                // the amount with two decimals.
                Assert.Contains("062-001,12345678,A Hour,1012.00", File.ReadAllLines(bankFile)[1]);
                // The pay was taken from account 7 and the payment from account 6 clears it. The
                // clearing account nets to 0 and the cheque account carries -1012.
                Assert.Equal(new[] { 0m, -1012m }, new[] { 7, 6 }.Select(id => database.Table<Account>().Single(a => a.Id == id).CurrentBalance));
                Assert.Equal(PayMethod.DebitTransfer, database.Table<Card>().Single(c => c.Id == 2).PaymentMethod);
                // The card's part shows the account kept, and closed unchanged asks nothing.
                var closing = new PayRunTests.AnsweringAlert();
                file.Presenter.MessageBoxAlert = closing;
                Press(TimeBillingSalesTests.OpenCard(file, "Ann Hour"), "Payment Details");
                Assert.Equal("062-001", ViewFieldsTests.Field(View(file, UIViewType.CardPaymentDetailsEmployee), "Bank Account1", "Bank Number").Text);
                View(file, UIViewType.CardPaymentDetailsEmployee).Close();
                Assert.Empty(closing.Messages);
            }
        }
    }
}
