/*
 * For a customer and then a supplier, records a sale or a bill of 100 on a fresh file, reopens the
 * file and the record from its register, and types 150 into its stored line. The test checks that
 * the subtotal and balance due follow the new amount and that recording stores 150. Helpers come
 * from other test classes, partly through using static.
 */
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using Xunit;
using static Huxley.Tests.NewRecordKindsTests;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>A recorded sale or bill reopened from its register: its totals follow a stored line's amount as it is changed, and it is recorded as shown.</summary>
    [Collection("Company file")]
    public class StoredLinesTotalsTests
    {
        [Theory]
        [InlineData(CardType.Customer, "SaleInvoice", UIViewType.SaleInvoiceView, AccountType.Revenue, "SalesRegister", UIViewType.SalesRegister)]
        [InlineData(CardType.Supplier, "PurchaseBill", UIViewType.PurchaseBillView, AccountType.Expense, "PurchaseRegister", UIViewType.PurchaseRegister)]
        public void A_reopened_sale_or_bill_totals_its_stored_lines_as_they_are_changed_and_records_them(CardType card, string button, UIViewType screen, AccountType account, string registerButton, UIViewType register)
        {
            using (var file = WithCard(card))
            {
                Click(file, button);
                Record(file, screen, account, 100m);

                file.Reopen();
                file.Presenter.ShowUIView(UIViewType.CommandCentre, EntityInfo.Empty);
                Click(file, registerButton);
                // With a test that accepts every row, the register's only record is chosen.
                SalesPurchasesReachTests.Choose<object>(View(file, register), r => true);
                Press(View(file, register), "Open");
                var reopened = Loaded(file, screen);
                var lines = PurchasesInventoryTests.Grid(reopened);
                // The screen as the user sees it, drawn, before the amount is typed.
                Application.DoEvents();
                PurchasesInventoryTests.Type(lines, 0, "Amount", "150");
                // Moving the current cell off Amount ends the edit, so the typed value is
                // committed to the line.
                lines.CurrentCell = lines.Rows[0].Cells["Account"];
                string[] Totals() => new[] { "Subtotal", "Balance Due" }.Select(n => ViewFieldsTests.Field(reopened, null, n).Text).ToArray();
                // The totals update after the commit, so this waits until the subtotal no longer
                // reads 100.
                WaitFor(() => Totals()[0] != "100");
                Assert.Equal(new[] { "150", "150" }, Totals());
                Press(reopened, "Record");

                file.Reopen();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The file holds just the one record, and after reopening its stored total must be
                // the edited 150.
                Assert.Equal(150m, card == CardType.Customer ? database.Table<SaleEvent>().Single().TotalAmount : database.Table<PurchaseEvent>().Single().TotalAmount);
            }
        }
    }
}
