using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>Role restrictions, uploads, the in tray, migration, the lock screen and the Command Centre's tiles, reached from the program's start.</summary>
    [Collection("Company file")]
    public class StartUsersDataReachTests
    {
        private static IEnumerable<Control> Descendants(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        [Fact]
        public void A_user_whose_one_role_is_restricted_is_refused_the_sales_purchases_and_payroll_areas_and_the_setup_screens()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var users = file.Context().CreateService<IUserService>();
                var restricted = database.Table<Role>().Single(r => r.SystemRoleId == SystemRoleId.Restricted).Id;
                users.CreateNewUser("Clerk", "secret", null, null, false, true, false, new List<int> { restricted });
                file.Window.Show();
                Assert.Equal(LoginResult.LoginSuccessful.ToString(), StartUsersJobsTests.SignIn(file, "Clerk", "secret"));
                file.Window.ShowCommandCentre();
                var buttons = ViewJoinTests.Buttons(ViewJoinTests.View(file, UIViewType.CommandCentre)).Where(b => b.Parent.Parent is TabPage).ToDictionary(b => b.Name + "/" + b.Parent.Parent.Text, b => b.Enabled);
                Assert.False(buttons["SaleInvoice/Sales"] || buttons["PayBill/Purchases"] || buttons["ProcessPayroll/Payroll"]);
                Assert.True(buttons["SpendMoney/Banking"] && buttons["CardList/Card File"]);
                Assert.Null(ScreenReachTests.FromScreensMenu(file, UIViewType.UserAccess));
                Assert.Null(ScreenReachTests.FromScreensMenu(file, UIViewType.CompanyInfo));
                Assert.Equal("Your role does not give you access to the screen \"CompanyInfo\".", alert.Messages.Last());
            }
        }

        [Fact]
        public void The_command_centre_tiles_show_the_counts_of_overdue_invoices_and_bills()
        {
            var testContext = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 7, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 7, InvoiceNumber = "00000001", DateOccurred = DateTime.Today.AddDays(-40), DueDate = DateTime.Today.AddDays(-10), TotalAmount = 100 });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 2, CardId = 7, InvoiceNumber = "00000002", DateOccurred = DateTime.Today.AddDays(-40), DueDate = DateTime.Today.AddDays(-5), TotalAmount = 50 });
                database.Save();
                file.Reopen();
                file.Window.Show();
                file.Window.ShowCommandCentre();
                var tiles = Descendants(ViewJoinTests.View(file, UIViewType.CommandCentre)).OfType<Label>().ToList();
                ViewJoinTests.WaitFor(() => tiles.All(t => !t.Text.EndsWith("...")));
                Assert.Equal(new[] { "Overdue invoices: 2", "Overdue bills: none", "In Tray documents: none" }, tiles.Select(t => t.Text));
            }
            System.Threading.SynchronizationContext.SetSynchronizationContext(testContext);
        }
    }
}
