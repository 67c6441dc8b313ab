using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.Education;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>List screens act on their rows from their own buttons: print, save or record the ticked rows, take the date an action needs, show rows kept by their view controller.</summary>
    [Collection("Company file")]
    public class ListActionsTests
    {
        [Fact]
        public void Print_pay_slips_lists_the_recorded_pays_once_loaded_and_prints_the_ticked_ones()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Employee, CardID = "E1", Name = "Ada Lane" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Employee, CardID = "E2", Name = "Ben Moss" });
                database.Table<EmployeePaymentEvent>().Add(new EmployeePaymentEvent { Id = 1, EmployeeId = 1, EventId = "1", PaymentDate = DateTime.Today, Amount = 900m, PaySlipStatus = DocumentAction.None });
                database.Table<EmployeePaymentEvent>().Add(new EmployeePaymentEvent { Id = 2, EmployeeId = 2, EventId = "2", PaymentDate = DateTime.Today, Amount = 700m, PaySlipStatus = DocumentAction.None });
                database.Save();
                file.Reopen();

                file.Presenter.ShowUIView(UIViewType.ProcessPayroll, EntityInfo.Empty);
                Press(View(file, UIViewType.ProcessPayroll), "Launch Print Email Pay Slips");
                var slips = View(file, UIViewType.PayRun_PayslipOptionsView);
                WaitFor(() => Rows(slips).Count == 2);
                Assert.Equal(2, Rows(slips).Count);
                Rows(slips).Cast<UIEmployeePaymentEventSummary>().ToList().ForEach(r => r.Checked = true);
                Press(slips, "Print");

                Assert.Contains("(Record 1) Tj 0 -18 Td (Record 2)", File.ReadAllText(Directory.GetFiles(Path.Combine(file.Folder, "Company Printed"), "*.pdf").Single()));
                file.Reopen();
                Assert.All(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<EmployeePaymentEvent>(), p => Assert.Equal(DocumentAction.Printed, p.PaySlipStatus));
            }
        }


        [Fact]
        public void A_due_recurring_bill_is_recorded_from_its_list_on_the_date_asked()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Liability, AccountNumber = "2200", Name = "Trade Creditors" });
                database.Table<Account>().Add(new Account { Id = 2, AccountType = AccountType.Expense, AccountNumber = "6100", Name = "Freight" });
                database.Table<DefaultAccount>().Add(new DefaultAccount { SettingType = DefaultAccountSettingType.AccountsPayable, AccountId = 1 });
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Supplier, CardID = "S1", Name = "Dockside Supplies" });
                database.Table<PeriodicSchedule>().Add(new PeriodicSchedule { Id = 1, Name = "Monthly freight", NextDueDate = DateTime.Today.AddDays(-2), Frequency = ScheduleFrequency.Monthly });
                database.Table<PurchaseEventTemplate>().Add(new PurchaseEventTemplate { Id = 1, Event = new PurchaseEvent { CardId = 1, Lines = { new PurchaseLine { Description = "Freight in", Amount = 120m, AccountId = 2 } } } });
                database.Table<CreateFromTemplateAction>().Add(new CreateFromTemplateAction { Id = 1, ScheduleId = 1, TemplateId = 1, TemplateType = TemplateType.PurchaseBillSubTransaction });
                database.Save();
                file.Reopen();

                file.Presenter.ShowUIView(UIViewType.RecurringPurchasesList, EntityInfo.Empty);
                var list = View(file, UIViewType.RecurringPurchasesList);
                WaitFor(() => Rows(list).Count == 1);
                var answer = new Timer { Interval = 50 };
                answer.Tick += (sender, e) =>
                {
                    var dialog = Application.OpenForms.OfType<GenericView>().FirstOrDefault(v => v.ViewType == UIViewType.TransactionDate);
                    if (dialog != null)
                    {
                        answer.Stop();
                        ((UITransactionDate)dialog.DataRecord).TransactionDate = DateTime.Today.AddDays(-1);
                        Press(dialog, "Record");
                    }
                };
                answer.Start();
                Press(list, "Record Transactions");

                file.Reopen();
                Assert.Equal(DateTime.Today.AddDays(-1), ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<PurchaseEvent>().Single().DateOccurred);
            }
        }

        [Fact]
        public void The_bank_feed_import_takes_back_the_result_its_progress_dialog_closes_with()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Account>().Add(new Account { Id = 1, AccountType = AccountType.Asset, SubType = SubAccountType.Bank, AccountNumber = "1110", Name = "Cheque Account" });
                database.Save();
                var feed = Path.Combine(file.Folder, "feed.csv");
                File.WriteAllText(feed, "Date,Amount,IsCredit,Description\n3/12/2026,45.50,false,Coffee Beans Co\n");

                file.Presenter.ShowUIView(UIViewType.ImportBankFeedEducationTransaction, EntityInfo.Empty);
                var screen = View(file, UIViewType.ImportBankFeedEducationTransaction);
                var import = (ImportBankFeedEducationTransactionController)screen.Controller;
                import.Account = new UIAccountLookup(database.Table<Account>().Single());
                import.FilePath = feed;
                Press(screen, "Import");

                Assert.Equal("Import successful.", import.ImportMessage);
            }
        }
    }
}
