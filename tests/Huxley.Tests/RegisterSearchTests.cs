/*
 * Checks the date and card search of the sales and purchases registers on a file started by
 * NewRecordKindsTests.Start. For each kind it records two single-line entries, one today and one
 * 40 days back, each for its own card. It then reopens the file, searches each register, and
 * compares the dates listed. Helpers from FindAndAgedOpenTests and ViewJoinTests are imported
 * statically and used by their short names.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.UI.API.Base;
using Xunit;
using static Huxley.Tests.FindAndAgedOpenTests;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>The sales and purchases registers list by the dates and card searched for, on a new file after reopening.</summary>
    [Collection("Company file")]
    public class RegisterSearchTests
    {
        /// <summary>The register lists the sales or purchases of those dates (waited for, as it lists in the background).</summary>
        private static void Lists(GenericView register, params DateTime[] dates)
        {
            // Reads DateOccurred from each row by reflection, as the row type differs by register,
            // keeping only the date part and sorting; the expected dates must therefore be passed
            // in ascending order.
            Func<DateTime[]> listed = () => Rows(register).Cast<object>().Select(r => ((DateTime)r.GetType().GetProperty("DateOccurred").GetValue(r)).Date).OrderBy(d => d).ToArray();
            // Waits for the background listing to reach the expected dates, then asserts, so a
            // timeout fails showing the dates that were listed.
            WaitFor(() => listed().SequenceEqual(dates));
            Assert.Equal(dates, listed());
        }

        [Fact]
        public void The_sales_and_purchases_registers_list_those_of_the_dates_and_card_searched_for()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                // Each tuple holds the entry screen, its register, the card kind and the account
                // for the line; the register is not used while entering.
                var registers = new[] { (UIViewType.SaleInvoiceView, UIViewType.SalesRegister, "Customer", "Service Income"), (UIViewType.PurchaseBillView, UIViewType.PurchaseRegister, "Supplier", "Rent") };
                foreach (var (screen, _, kind, account) in registers)
                {
                    // Harbour Cafe's entry is dated 40 days back and Kiln Works' today, so a date
                    // search and a card search each pick out one of them.
                    foreach (var (card, daysBack) in new[] { ("Harbour Cafe", 40), ("Kiln Works", 0) })
                    {
                        NewCard(file, kind, kind + " " + card);
                        ScreenReachTests.FromScreensMenu(file, screen);
                        var sale = NewRecordKindsTests.Loaded(file, screen);
                        Pick(sale, "Card", kind + " " + card);
                        ((DateTimePicker)ViewFieldsTests.Field(sale, null, "Date Occurred")).Value = DateTime.Today.AddDays(-daysBack);
                        Press(sale, "Add Line");
                        var line = sale.Controls.OfType<DataGridView>().Single().Rows[0];
                        PurchasesInventoryTests.Choose(line.Cells["Account"], account);
                        line.Cells["Amount"].Value = 110m;
                        Press(sale, "Record");
                    }
                }

                file.Reopen();
                foreach (var (_, list, kind, _) in registers)
                {
                    // It opens on this month's; Search lists those of the dates, then of the card, chosen.
                    var register = ScreenReachTests.FromScreensMenu(file, list);
                    Lists(register, DateTime.Today);
                    ((DateTimePicker)ViewFieldsTests.Field(register, null, "From Date")).Value = DateTime.Today.AddDays(-60);
                    Press(register, "Search");
                    Lists(register, DateTime.Today.AddDays(-40), DateTime.Today);
                    Pick(register, "Search By", kind);
                    Pick(register, kind + " Object", kind + " Harbour Cafe");
                    Press(register, "Search");
                    Lists(register, DateTime.Today.AddDays(-40));
                }
            }
        }
    }
}
