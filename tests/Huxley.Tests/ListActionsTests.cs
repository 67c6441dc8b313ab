using System;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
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

    }
}
