/*
 * Each test starts a new company file and enters data only through screen fields, combo boxes,
 * grid cells and buttons. It then reopens the file and reads the values back from the screens, so
 * what is checked is what was stored rather than what a screen still holds. AddListValue and
 * RecordCustomer are the shared setup steps; a custom list value has to exist before a card or an
 * item can choose it, so AddListValue always runs first. Screens are reached through the screens
 * menu or the main window's buttons, and lists that fill in after opening are waited on by their
 * row counts before they are read.
 */
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using Xunit;
using static Huxley.Tests.NewRecordKindsTests;
using static Huxley.Tests.ViewFieldsTests;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>A card's identifiers, the custom list and price level names, report batches and the steps screens take for themselves, each by the screens' fields and buttons on a new file, read back after reopening.</summary>
    [Collection("Company file")]
    public class CardListsReportBatchesTests
    {
        /// <summary>A value of the custom list of that kind and number (from 0), added on the custom list values screen.</summary>
        private static void AddListValue(OpenCompanyFile file, CustomListType kind, int list, string name)
        {
            // The values screen holds two combo boxes in its flow panels: the first picks the list
            // kind, and the second picks which of that kind's lists, counted from 0.
            var values = ScreenReachTests.FromScreensMenu(file, UIViewType.CustomListsValue);
            var choices = values.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<ComboBox>()).ToList();
            choices[0].SelectedItem = kind;
            choices[1].SelectedIndex = list;
            Press(values, "New");
            // The list screen and the new value share one view type, and only the new value's view
            // carries a record, which tells them apart.
            var value = file.Window.MdiChildren.OfType<GenericView>().Single(v => v.ViewType == UIViewType.CustomListsValue && v.DataRecord != null);
            // The value's own name, under its list's.
            var caption = All(value).OfType<Label>().Last(l => l.Text == "Name");
            // The name's text box is taken to be the control placed right after the last "Name"
            // caption in the same parent, so this relies on each caption sitting directly before
            // its field.
            caption.Parent.Controls[caption.Parent.Controls.GetChildIndex(caption) + 1].Text = name;
            Press(value, "Record");
            values.Close();
        }

        /// <summary>A new customer's card of that name and identifiers (letters typed), with a value chosen of its first custom list unless none is given; recorded.</summary>
        private static void RecordCustomer(OpenCompanyFile file, string name, string identifiers, string listValue)
        {
            Click(file, "Card");
            // The card view is looked up again after the kind is chosen, instead of reusing the
            // one the choice was made on, so the fields are typed into the screen as it stands
            // after the kind changed.
            Choose(Loaded(file, UIViewType.Card), "Kind", "Customer");
            var card = Loaded(file, UIViewType.Card);
            Field(card, null, "Name").Text = name;
            Field(card, null, "Identifiers").Text = identifiers;
            // A null listValue leaves the card's first custom list unset, while an empty
            // identifiers string leaves the card with no letters.
            if (listValue != null)
            {
                Choose(card, "Custom List Value1", listValue);
            }
            Press(card, "Record");
        }

        [Fact]
        public void A_customer_and_an_item_are_each_given_a_value_of_their_custom_lists()
        {
            using (var file = Start())
            {
                // Customer list 0 and item list 1 are filled, and they match Custom List Value1 on
                // the card and Custom List Value2 on the item; the list numbers count from 0 while
                // the field names count from 1.
                AddListValue(file, CustomListType.Customer, 0, "North pontoon");
                AddListValue(file, CustomListType.Item, 1, "Grade A braid");
                RecordCustomer(file, "Harbour Cafe", "", "North pontoon");
                Click(file, "ItemList");
                Press(View(file, UIViewType.ItemList), "New");
                var item = View(file, UIViewType.InventoryItem);
                Field(item, null, "Item Number").Text = "R1";
                Field(item, null, "Item Name").Text = "Mooring rope";
                ((CheckBox)Field(item, null, "Is Sold")).Checked = true;
                Choose(item, "Custom List Value2", "Grade A braid");
                Press(item, "Record");

                // Reopening drops everything the screens held, so the reads below come from the
                // stored file.
                file.Reopen();
                // Each record is found in its list by a test on its row object, and read from the
                // screen named as the last argument.
                Assert.Equal("North pontoon", Field(PayrollReachTests.Open(file, UIViewType.CardList, r => ((UICard)r).Name == "Harbour Cafe", UIViewType.Card), null, "Custom List Value1").Text);
                Assert.Equal("Grade A braid", Field(PayrollReachTests.Open(file, UIViewType.ItemList, r => ((VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.UIItemSummary)r).ItemNumber == "R1", UIViewType.InventoryItem), null, "Custom List Value2").Text);
            }
        }

        [Fact]
        public void The_card_lists_advanced_search_finds_cards_by_an_identifier_and_by_a_custom_list_value_and_the_list_shows_identifiers()
        {
            using (var file = Start())
            {
                AddListValue(file, CustomListType.Customer, 0, "North pontoon");
                // The identifiers are typed in lower case and out of order as "ba", and the list
                // is expected to show them as "AB".
                RecordCustomer(file, "Harbour Cafe", "ba", null);
                RecordCustomer(file, "Pier Chandlery", "", "North pontoon");

                file.Reopen();
                var list = ScreenReachTests.FromScreensMenu(file, UIViewType.CardList);
                var grid = list.Controls.OfType<DataGridView>().Single();
                // The card list fills in after it opens, so its rows are waited on before they are
                // read.
                WaitFor(() => grid.Rows.Count == 2);
                Assert.Equal("AB", grid.Rows.Cast<DataGridViewRow>().Single(r => ((UICard)r.DataBoundItem).Name == "Harbour Cafe").Cells["Identifiers"].FormattedValue);
                // None of these columns may be visible on the card list.
                Assert.Empty(new[] { "Tags", "CustomFields", "CustomLists", "CustomListValues", "PaymentHistory" }.Where(c => grid.Columns[c].Visible));
                Press(list, "Advanced Search");
                var search = View(file, UIViewType.CardAdvanceSearch);
                ((VALNEVIK.Huxley.UI.Controllers.Cards.CardAdvanceSearchController)ViewFieldsTests.All(search).OfType<PropertyGrid>().Single().SelectedObject).Identifiers = "A";
                Press(search, "Search");
                // Only the card with identifier A matches; Pier Chandlery has no identifiers.
                Assert.Equal(new[] { "Harbour Cafe" }, grid.Rows.Cast<DataGridViewRow>().Select(r => ((UICard)r.DataBoundItem).Name));
                // The second search starts from the list with Kind set to Customer, and its field
                // is the customer custom list.
                Choose(list, "Kind", "Customer");
                Press(list, "Advanced Search");
                search = View(file, UIViewType.CardAdvanceSearch);
                ((VALNEVIK.Huxley.UI.Controllers.Cards.CardAdvanceSearchController)ViewFieldsTests.All(search).OfType<PropertyGrid>().Single().SelectedObject).Identifiers = "";
                Choose(search, "Customer Custom List Value1", "North pontoon");
                Press(search, "Search");
                // Harbour Cafe was recorded with no list value, so only Pier Chandlery matches.
                Assert.Equal(new[] { "Pier Chandlery" }, grid.Rows.Cast<DataGridViewRow>().Select(r => ((UICard)r.DataBoundItem).Name));
            }
        }

        [Fact]
        public void The_card_list_shows_a_customers_custom_list_value_once()
        {
            using (var file = Start())
            {
                AddListValue(file, CustomListType.Customer, 0, "Valley farm");
                RecordCustomer(file, "Harbour Cafe", "", "Valley farm");

                file.Reopen();
                var grid = ScreenReachTests.FromScreensMenu(file, UIViewType.CardList).Controls.OfType<DataGridView>().Single();
                WaitFor(() => grid.Rows.Count == 1);
                // The value appears once, in the visible CustomListValue1 column.
                Assert.True(grid.Columns["CustomListValue1"].Visible);
                Assert.Equal("Valley farm", grid.Rows[0].Cells["CustomListValue1"].FormattedValue);
            }
        }

        [Fact]
        public void A_price_level_name_longer_than_thirty_letters_is_refused_with_the_length_message()
        {
            using (var file = Start())
            {
                var names = ScreenReachTests.FromScreensMenu(file, UIViewType.CustomListsFieldsandNames);
                Choose(names, "Names", "Price Levels");
                // This name is 33 letters, 3 over the 30 allowed.
                names.Controls.OfType<DataGridView>().Single().Rows[0].Cells["Name"].Value = "Wholesale trade customers abroad!";
                // The refusal comes out of pressing Record as an InvalidOperationException
                // carrying the length message.
                Assert.Contains("is longer than 30 characters", Assert.Throws<System.InvalidOperationException>(() => Press(names, "Record")).Message);

                file.Reopen();
                names = ScreenReachTests.FromScreensMenu(file, UIViewType.CustomListsFieldsandNames);
                Choose(names, "Names", "Price Levels");
                // After reopening, the first price level still reads "Level A", so nothing of the
                // refused name was stored.
                Assert.Equal("Level A", names.Controls.OfType<DataGridView>().Single().Rows[0].Cells["Name"].Value);
            }
        }

        [Fact]
        public void Identifiers_typed_on_a_new_card_are_kept_as_the_cards_letters()
        {
            using (var file = Start())
            {
                Click(file, "Card");
                var card = Loaded(file, UIViewType.Card);
                Field(card, null, "Name").Text = "Harbour Cafe";
                // "bab" repeats a letter and is in lower case; it is expected back as the distinct
                // letters in capitals, "AB".
                Field(card, null, "Identifiers").Text = "bab";
                Press(card, "Record");

                file.Reopen();
                var reopened = PayrollReachTests.Open(file, UIViewType.CardList, r => ((UICard)r).Name == "Harbour Cafe", UIViewType.Card);
                Assert.Equal("AB", Field(reopened, null, "Identifiers").Text);
            }
        }

        [Fact]
        public void The_steps_screens_take_for_themselves_are_no_buttons_and_the_accountant_chosen_is_kept_as_its_screen_records()
        {
            using (var file = Start())
            {
                Click(file, "Card");
                Field(Loaded(file, UIViewType.Card), null, "Name").Text = "Ledger and Co";
                Press(View(file, UIViewType.Card), "Record");
                // Each pair is a screen and a step it takes for itself, and that step may not
                // appear among the screen's buttons.
                foreach (var (screen, step) in new[] { (UIViewType.ImportAssistFileSelect, "Clear Count"), (UIViewType.InTrayEmailIn, "Get Unique Email Address"), (UIViewType.ESAPayrolls, "Save Link Account"), (UIViewType.SendToAccountant, "Save Session Setting") })
                {
                    Assert.DoesNotContain(Buttons(ScreenReachTests.FromScreensMenu(file, screen)), b => b.Text == step);
                }
                // The in tray screen already shows an address even though no button was pressed.
                Assert.Contains("@", Field(View(file, UIViewType.InTrayEmailIn), null, "Unique Email Address").Text);
                var accountant = (ComboBox)Field(View(file, UIViewType.SendToAccountant), null, "Link Accountant Card Id");
                // The accountant is picked by the index of the first item whose text contains the
                // card's name.
                accountant.SelectedIndex = accountant.Items.Cast<object>().ToList().FindIndex(i => i.ToString().Contains("Ledger and Co"));
                Press(View(file, UIViewType.SendToAccountant), "Record");

                file.Reopen();
                Assert.Contains("Ledger and Co", Field(ScreenReachTests.FromScreensMenu(file, UIViewType.SendToAccountant), null, "Link Accountant Card Id").Text);
            }
        }

        [Fact]
        public void A_custom_list_and_a_price_level_named_are_kept_and_the_price_level_is_chosen_on_a_customers_selling_details()
        {
            using (var file = Start())
            {
                var names = ScreenReachTests.FromScreensMenu(file, UIViewType.CustomListsFieldsandNames);
                var grid = names.Controls.OfType<DataGridView>().Single();
                // The grid starts on the custom list names, and Region names the first of them
                // before Names switches the same grid to price levels.
                grid.Rows[0].Cells["Name"].Value = "Region";
                Choose(names, "Names", "Price Levels");
                grid.Rows[0].Cells["Name"].Value = "Trade";
                // One Record keeps both the list name and the price level name.
                Press(names, "Record");
                Click(file, "Card");
                Choose(Loaded(file, UIViewType.Card), "Kind", "Customer");
                Field(Loaded(file, UIViewType.Card), null, "Name").Text = "Harbour Cafe";
                Press(View(file, UIViewType.Card), "Record");
                var card = PayrollReachTests.Open(file, UIViewType.CardList, r => ((UICard)r).Name == "Harbour Cafe", UIViewType.Card);
                // The selling details open from the recorded card, where the price level just
                // named Trade is offered.
                Press(card, "Selling Details");
                Choose(View(file, UIViewType.CardSellingDetails), "Price Level Id", "Trade");
                Press(View(file, UIViewType.CardSellingDetails), "Record");
                Press(card, "Record");

                file.Reopen();
                grid = ScreenReachTests.FromScreensMenu(file, UIViewType.CustomListsFieldsandNames).Controls.OfType<DataGridView>().Single();
                // The custom list name is read back from the grid, while the price level is
                // checked through the card.
                Assert.Equal("Region", grid.Rows[0].Cells["Name"].Value);
                Press(PayrollReachTests.Open(file, UIViewType.CardList, r => ((UICard)r).Name == "Harbour Cafe", UIViewType.Card), "Selling Details");
                Assert.Equal("Trade", Field(View(file, UIViewType.CardSellingDetails), null, "Price Level Id").Text);
            }
        }

        [Fact]
        public void A_report_batch_of_two_reports_is_made_listed_and_its_reports_run_for_the_print_period_chosen()
        {
            using (var file = Start())
            {
                var list = ScreenReachTests.FromScreensMenu(file, UIViewType.ReportBatchesList);
                Press(list, "New");
                var batch = View(file, UIViewType.ReportBatches);
                Field(batch, null, "Batch Name").Text = "Month end";
                // Only the rows for Balance Sheet and Profit & Loss have their Batch box ticked.
                foreach (var row in batch.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Where(r => new[] { "Balance Sheet", "Profit & Loss" }.Contains(((UIReportBatchLine)r.DataBoundItem).Name)))
                {
                    row.Cells["Batch"].Value = true;
                }
                Press(batch, "Record");
                // The list is waited on until it shows the one new batch.
                WaitFor(() => Rows(list).Count == 1);

                file.Reopen();
                list = ScreenReachTests.FromScreensMenu(file, UIViewType.ReportBatchesList);
                WaitFor(() => Rows(list).Count == 1);
                Choose(list, "Print Period", "Last month");
                Press(list, "Print");
                // Each open report window is read as its title and the lines of its first control,
                // a text box, and every window is then closed so none is left open.
                var windows = ReportWindowFactory.OpenWindows.ToDictionary(w => w.Text, w => ((TextBox)w.Controls[0]).Lines);
                ReportWindowFactory.OpenWindows.ToList().ForEach(w => w.Close());
                // There is one window for each report in the batch, and the titles are the report
                // names as written here.
                Assert.Equal(new[] { "BalanceSheet", "ProfitAndLoss" }, windows.Keys.OrderBy(t => t));
                // Here month is the first day of the current month.
                var month = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, 1);
                // Last month runs from one month before month to the day before month, which
                // covers the whole previous month; the first two lines of each report are skipped.
                Assert.All(windows.Values, lines => Assert.Equal(new[] { "FROMDATE = " + month.AddMonths(-1), "TODATE = " + month.AddDays(-1) }, lines.Skip(2)));
            }
        }
    }
}
