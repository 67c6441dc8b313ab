/*
 * Drives the move items screen end to end. Stock is first put into the primary location through an
 * inventory adjustment, and two more locations are made. Quantities are then spread across the
 * locations for each item. A move that would take a location below nil is refused, the valid move
 * is saved by closing the screen, and the per-location summary is read back after the file is
 * reopened.
 */
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Items' stock moved between locations on the move items screen, from the program's start on a new company file, read back after reopening.</summary>
    [Collection("Company file")]
    public class MoveItemsTests
    {
        /// <summary>
        /// Single throws unless the view holds exactly one grid, so a change of layout fails here
        /// instead of typing into the wrong grid.
        /// </summary>
        private static DataGridView Grid(GenericView view) => view.Controls.OfType<DataGridView>().Single();

        [Fact]
        public void Stock_moved_from_the_primary_location_shows_by_location_after_reopening_and_a_move_leaving_a_location_below_nil_is_refused()
        {
            using (var file = PurchasesInventoryTests.WithItems())
            {
                // Answers Yes to every prompt and keeps each message, so the refusal and the save
                // prompt below can be checked by their text.
                var alert = new PayRunTests.AnsweringAlert(m => DialogResult.Yes);
                file.Presenter.MessageBoxAlert = alert;
                var adjustment = PurchasesInventoryTests.FromCommandCentre(file, CommandCentreTabType.Inventory, UIViewType.InventoryAdjustment);
                var lines = Grid(adjustment);
                // Widget gets 10 units and Gadget 3, each at a cost of 2; these totals are what
                // the move grid later divides between the locations.
                foreach (var (row, item, units) in new[] { (0, "Widget", "10"), (1, "Gadget", "3") })
                {
                    Press(adjustment, "Add Line");
                    PurchasesInventoryTests.Choose(lines.Rows[row].Cells["ItemId"], item);
                    PurchasesInventoryTests.Type(lines, row, "UnitCount", units);
                    PurchasesInventoryTests.Type(lines, row, "UnitCost", "2");
                    PurchasesInventoryTests.Choose(lines.Rows[row].Cells["AccountId"], "Subcontractors");
                }
                Press(adjustment, "Record");
                foreach (var (id, name) in new[] { ("FRONT", "Front Shop"), ("SHED", "Garden Shed") })
                {
                    var location = ScreenReachTests.FromScreensMenu(file, UIViewType.Location);
                    ViewFieldsTests.Field(location, null, "Location ID").Text = id;
                    ViewFieldsTests.Field(location, null, "Location Name").Text = name;
                    Press(location, "Record");
                }
                var move = ScreenReachTests.FromScreensMenu(file, UIViewType.MoveItem);
                var grid = Grid(move);
                // The grid fills in the background, so this waits until both items are listed and
                // the SHED location shows as a column.
                WaitFor(() => grid.Rows.Count == 2 && grid.Columns.Contains("SHED"));
                // Row 1 split as -1 and 11 still adds up to Widget's 10, so it is the negative
                // primary quantity that gets the move refused.
                PurchasesInventoryTests.Type(grid, 1, "PRIMARY", "-1");
                PurchasesInventoryTests.Type(grid, 1, "SHED", "11");
                Press(move, "Record");
                Assert.Equal("A move needs at least one item moved.", alert.Messages.Single());
                // Valid split: row 1 as 6 + 4 keeps Widget's 10, and row 0 as 1 + 2 keeps Gadget's
                // 3.
                PurchasesInventoryTests.Type(grid, 1, "PRIMARY", "6");
                PurchasesInventoryTests.Type(grid, 1, "SHED", "4");
                PurchasesInventoryTests.Type(grid, 0, "PRIMARY", "1");
                PurchasesInventoryTests.Type(grid, 0, "FRONT", "2");
                // Closed with quantities typed, the move asks to be saved (and is).
                Press(move, "Close");
                Assert.Equal("Save the changes to this record?", alert.Messages.Last());

                file.Reopen();
                var summary = Grid(ScreenReachTests.FromScreensMenu(file, UIViewType.MoveItemSummary));
                WaitFor(() => summary.Rows.Count == 2 && summary.Columns.Contains("SHED"));
                Assert.Equal(new[] { "G1 1 2 0", "W1 6 0 4" }, summary.Rows.Cast<DataGridViewRow>().Select(r => string.Join(" ", new[] { "ItemNumber", "PRIMARY", "FRONT", "SHED" }.Select(c => r.Cells[c].Value))));
            }
        }
    }
}
