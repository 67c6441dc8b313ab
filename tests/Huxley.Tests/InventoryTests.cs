/*
 * Inventory tests drive the inventory controllers directly, built by Screen over a session context
 * of a plain OpenCompanyFile. Accounts, items and stock movements are seeded straight into the
 * tables and saved first. Most tests first try SaveChanges with values the validation refuses and
 * check a fragment of the message, then change those values in place and record again. After a
 * reopen they read the result back through the item screen or the tables. The price tests hand a
 * pricing shortcut to the set-item-prices list through its session store, and the last test drives
 * the item list view on the shown window.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.InventoryItems;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events;
using VALNEVIK.Huxley.UI.Controllers.Base;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class InventoryTests
    {
        /// <summary>
        /// Ids of the seeded inventory asset account, the adjustments expense account and the
        /// widget item. They only need to match the Id values given when seeding.
        /// </summary>
        private const int Stock = 1, Adjustments = 2, Widget = 1;

        /// <summary>The screen made as the presenter makes it, over a session of the file (inventory screens are not mapped to view types yet).</summary>
        private static T Screen<T>(OpenCompanyFile file, EntityInfo entityInfo) where T : class, IController, new()
        {
            // The controller is made with new T and initialized with a context built for T from
            // the file's context, plus the given EntityInfo. No presenter view is created.
            var controller = new T();
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(T)), entityInfo);
            return controller;
        }

        [Fact]
        public void An_item_entered_on_the_item_screen_is_shown_again_after_reopening_once_it_is_bought_sold_or_inventoried()
        {
            using (var file = new OpenCompanyFile())
            {
                var item = Screen<InventoryItemController>(file, new EntityInfo(null, null, EditMode.New));
                item.DataRecord.ItemNumber = "W100";
                item.DataRecord.ItemName = "Widget";
                // An item that is neither bought, sold nor inventoried is refused. Setting IsSold
                // alone is enough for the second save.
                var error = Assert.Throws<HuxleyUIValidationException>(() => item.SaveChanges(new[] { item.DataRecord }));
                Assert.Contains("bought, sold or inventoried", error.Message);
                item.DataRecord.IsSold = true;
                Assert.True(item.SaveChanges(new[] { item.DataRecord }).SaveSuccess);

                file.Reopen();

                var stored = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Item>().Single();
                // The stored item's Id in Edit mode loads it back into DataRecord.
                var reopened = Screen<InventoryItemController>(file, new EntityInfo(null, stored.Id, EditMode.Edit));
                Assert.Equal("W100", reopened.DataRecord.ItemNumber);
                Assert.Equal("Widget", reopened.DataRecord.ItemName);
                Assert.True(reopened.DataRecord.IsSold);
            }
        }

        [Fact]
        public void An_inventory_adjustment_adds_stock_on_hand_and_is_refused_for_an_item_not_kept_in_stock()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Account>().Add(new Account { Id = Stock, AccountType = AccountType.Asset, AccountNumber = "1300", Name = "Inventory" });
                database.Table<Account>().Add(new Account { Id = Adjustments, AccountType = AccountType.Expense, AccountNumber = "6200", Name = "Stock adjustments" });
                database.Table<Item>().Add(new Item { Id = Widget, ItemNumber = "W1", ItemName = "Widget", IsInventory = true, InventoriedAcctId = Stock });
                // Item 2 is not inventoried, so an adjustment line for it is the refused case.
                database.Table<Item>().Add(new Item { Id = 2, ItemNumber = "S1", ItemName = "Service" });
                database.Save();

                var refused = Screen<AdjustInventoryController>(file, new EntityInfo(null, null, EditMode.New));
                refused.DataRecord.DateOccurred = DateTime.Today;
                refused.DataRecord.BusinessObject.Lines.Add(new InventoryAdjustmentLine { ItemId = 2, UnitCount = 1, UnitCost = 2, Amount = 2, AccountId = Adjustments });
                var error = Assert.Throws<HuxleyUIValidationException>(() => refused.SaveChanges(new[] { refused.DataRecord }));
                Assert.Contains("inventoried item", error.Message);

                var adjust = Screen<AdjustInventoryController>(file, new EntityInfo(null, null, EditMode.New));
                adjust.DataRecord.DateOccurred = DateTime.Today;
                // Five units at a cost of 2 make an amount of 10. After the reopen the widget has
                // 5 on hand, since no other movement was seeded.
                adjust.DataRecord.BusinessObject.Lines.Add(new InventoryAdjustmentLine { ItemId = Widget, UnitCount = 5, UnitCost = 2, Amount = 10, AccountId = Adjustments });
                Assert.True(adjust.SaveChanges(new[] { adjust.DataRecord }).SaveSuccess);

                file.Reopen();

                var item = Screen<InventoryItemController>(file, new EntityInfo(null, Widget, EditMode.Edit));
                Assert.Equal("W1", item.DataRecord.ItemNumber);
                Assert.Equal(5, item.ItemContainer.OnHandQuantity);
            }
        }
            [Fact]
        public void Building_an_item_takes_its_components_out_of_stock_and_is_refused_when_the_values_differ()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Account>().Add(new Account { Id = Stock, AccountType = AccountType.Asset, AccountNumber = "1300", Name = "Inventory" });
                database.Table<Item>().Add(new Item { Id = 1, ItemNumber = "PART", ItemName = "Part", IsInventory = true, InventoriedAcctId = Stock });
                database.Table<Item>().Add(new Item { Id = 2, ItemNumber = "KIT", ItemName = "Kit", IsInventory = true, InventoriedAcctId = Stock });
                // Ten parts worth 20 are on hand, 2 each, which is what the build's part line
                // costs them at.
                database.Table<ItemMovement>().Add(new ItemMovement { Id = 1, ItemId = 1, Date = DateTime.Today, Quantity = 10, Amount = 20 });
                database.Save();

                var build = Screen<BuildItemController>(file, new EntityInfo(null, null, EditMode.New));
                build.DataRecord.BusinessObject.DateOccurred = DateTime.Today;
                // The build takes out 2 parts at 2, giving -4, and puts in one kit. A kit valued
                // at 5 does not equal the 4 taken out, so the first save is refused. Changing the
                // same kit object to 4 balances it, and afterwards parts show 10 - 2 = 8 and kits
                // 1.
                build.DataRecord.BusinessObject.Lines.Add(new BuildItemLine { ItemId = 1, UnitCount = -2, UnitCost = 2, Amount = -4 });
                var kit = new BuildItemLine { ItemId = 2, UnitCount = 1, UnitCost = 5, Amount = 5 };
                build.DataRecord.BusinessObject.Lines.Add(kit);
                var error = Assert.Throws<HuxleyUIValidationException>(() => build.SaveChanges(new[] { build.DataRecord }));
                Assert.Contains("must equal", error.Message);
                kit.UnitCost = 4;
                kit.Amount = 4;
                Assert.True(build.SaveChanges(new[] { build.DataRecord }).SaveSuccess);

                file.Reopen();

                var part = Screen<InventoryItemController>(file, new EntityInfo(null, 1, EditMode.Edit));
                Assert.Equal("PART", part.DataRecord.ItemNumber);
                Assert.Equal(8, part.ItemContainer.OnHandQuantity);
                var built = Screen<InventoryItemController>(file, new EntityInfo(null, 2, EditMode.Edit));
                Assert.Equal("KIT", built.DataRecord.ItemNumber);
                Assert.Equal(1, built.ItemContainer.OnHandQuantity);
            }
        }
            [Fact]
        public void Moving_stock_between_locations_shows_the_new_quantities_by_location_and_is_refused_when_units_out_and_in_differ()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Location>().Add(new Location { Id = 1, Identifier = "MAIN", Name = "Main store", IsPrimary = true });
                database.Table<Location>().Add(new Location { Id = 2, Identifier = "BACK", Name = "Back room" });
                database.Table<Item>().Add(new Item { Id = Widget, ItemNumber = "W1", ItemName = "Widget", IsInventory = true, InventoriedAcctId = Stock });
                database.Table<ItemMovement>().Add(new ItemMovement { Id = 1, ItemId = Widget, Date = DateTime.Today, Quantity = 10, Amount = 20 });
                database.Save();

                var move = Screen<MoveItemController>(file, new EntityInfo(null, null, EditMode.New));
                move.ConstructEvent();
                // Four units leave location 1 but only three arrive at location 2, so the save is
                // refused. The lines wrap moveOut and moveIn, and moveIn is changed in place to 4
                // before the second save.
                var moveOut = new InventoryMoveLine { ItemId = Widget, LocationId = 1, UnitCount = -4 };
                var moveIn = new InventoryMoveLine { ItemId = Widget, LocationId = 2, UnitCount = 3 };
                move.DataRecord.Lines.Add(new UIInventoryMoveEventLine(moveOut));
                move.DataRecord.Lines.Add(new UIInventoryMoveEventLine(moveIn));
                var error = Assert.Throws<HuxleyUIValidationException>(() => move.SaveChanges(new[] { move.DataRecord }));
                Assert.Contains("must equal", error.Message);
                moveIn.UnitCount = 4;
                // The second save's result is not asserted; the reopened quantities show it was
                // recorded.
                move.SaveChanges(new[] { move.DataRecord });

                file.Reopen();

                var item = Screen<InventoryItemController>(file, new EntityInfo(null, Widget, EditMode.Edit));
                Assert.Equal("W1", item.DataRecord.ItemNumber);
                Assert.Equal(10, item.ItemContainer.OnHandQuantity);
                // The total stays 10, split 6 at location 1 (10 - 4) and 4 at location 2.
                // Quantities are cast to decimal to compare with the expected values.
                Assert.Equal(new[] { 6m, 4m }, new[] { 1, 2 }.Select(l => (decimal)item.ItemContainer.ItemLocationSummary.Single(s => s.LocationId == l).Quantity));
            }
        }
            [Fact]
        public void A_markup_on_average_cost_sets_the_selling_price_of_items_with_stock_and_leaves_items_without_cost()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Item>().Add(new Item { Id = 1, ItemNumber = "A1", ItemName = "Stocked", IsSold = true, SoldItem = new SoldItem { BaseSellingPrice = 70 } });
                database.Table<Item>().Add(new Item { Id = 2, ItemNumber = "B1", ItemName = "No cost", IsSold = true, SoldItem = new SoldItem { BaseSellingPrice = 15 } });
                // Ten units that cost 600 give item 1 an average cost of 60. Item 2 has no
                // movement and so no cost.
                database.Table<ItemMovement>().Add(new ItemMovement { Id = 1, ItemId = 1, Date = DateTime.Today, Quantity = 10, Amount = 600 });
                database.Save();

                // The using block disposes of the list controller once the prices are applied.
                using (var prices = Screen<SetItemPricesListController>(file, new EntityInfo()))
                {
                    var rows = prices.DataList;
                    // The rows fill in after the controller is made, so the test waits for both
                    // items.
                    WaitFor(() => rows.Count == 2);
                    // The shortcut goes through the session store under
                    // StoreKeys.ItemPricingShortcut, not as an argument to ApplyPricingShortcuts.
                    prices.Context.SessionStore.SetObject(StoreKeys.ItemPricingShortcut, new UIItemPricingShortcut { ApplyMethod = PricingApplyMethod.All, PercentMarkupValue = 40 });
                    prices.ApplyPricingShortcuts();
                    prices.SaveChanges(rows);
                }

                file.Reopen();

                var items = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Item>().OrderBy(i => i.Id).ToList();
                // Item 1 becomes 60 × 1.40 = 84 from its average cost. Item 2, without cost, keeps
                // 15.
                Assert.Equal(new decimal?[] { 84m, 15m }, items.Select(i => i.SoldItem.BaseSellingPrice));
            }
        }

        [Fact]
        public void A_margin_of_a_hundred_percent_leaves_the_selling_prices_as_they_were()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Item>().Add(new Item { Id = 1, ItemNumber = "A1", ItemName = "Stocked", IsSold = true, SoldItem = new SoldItem { BaseSellingPrice = 70 } });
                database.Table<ItemMovement>().Add(new ItemMovement { Id = 1, ItemId = 1, Date = DateTime.Today, Quantity = 10, Amount = 600 });
                database.Save();

                using (var prices = Screen<SetItemPricesListController>(file, new EntityInfo()))
                {
                    var rows = prices.DataList;
                    WaitFor(() => rows.Count == 1);
                    // A margin of 100 percent is applied to item 1, whose average cost is 60. The
                    // expected result is its old price of 70, unchanged.
                    prices.Context.SessionStore.SetObject(StoreKeys.ItemPricingShortcut, new UIItemPricingShortcut { ApplyMethod = PricingApplyMethod.All, CalcMethod = PricingCalcMethod.PercentMargin, PercentMarginValue = 100 });
                    prices.ApplyPricingShortcuts();
                    Assert.Equal(70m, rows.Single().CurrentPrice);
                }
            }
        }

        private static void WaitFor(Func<bool> done)
        {
            // Tries up to 500 times, 10 ms apart, pumping messages so the list's load can finish
            // on this thread. It returns without failing when time runs out.
            for (var i = 0; i < 500 && !done(); i++)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        [Fact]
        public void The_item_list_view_lists_the_items_of_the_kind_chosen_in_its_filter()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Item>().Add(new Item { Id = 1, ItemNumber = "B1", ItemName = "Bought", IsBought = true });
                database.Table<Item>().Add(new Item { Id = 2, ItemNumber = "S1", ItemName = "Sold", IsSold = true });
                database.Save();
                file.Window.Show();
                file.Open<ItemListController>(UIViewType.ItemList);
                var view = (VALNEVIK.Huxley.App.Views.GenericView)file.Presenter.GetOpenFormOfType(UIViewType.ItemList);
                var grid = view.Controls.OfType<System.Windows.Forms.DataGridView>().Single();
                // Rows are read from the grid's DataSource as item summaries instead of from its
                // grid rows.
                Func<string[]> rows = () => ((System.Collections.IEnumerable)grid.DataSource).Cast<UIItemSummary>().Select(i => i.ItemNumber).ToArray();
                // Polls up to 300 times, 10 ms apart, for both items to be bound.
                for (var i = 0; i < 300 && rows().Length < 2; i++) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(10); }
                Assert.Equal(new[] { "B1", "S1" }, rows());
                // The filter is the only combo box inside the view's flow layout panels. Choosing
                // Sold makes the list reload with item S1 only.
                view.Controls.OfType<System.Windows.Forms.FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<System.Windows.Forms.ComboBox>()).Single().SelectedItem = VALNEVIK.Huxley.Presentation.API.PresentationEntities.ItemType.Sold;
                for (var i = 0; i < 300 && rows().Length != 1; i++) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(10); }
                Assert.Equal(new[] { "S1" }, rows());
            }
        }
    }
}
