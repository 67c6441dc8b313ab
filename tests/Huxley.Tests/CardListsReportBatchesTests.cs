using System.Linq;
using System.Windows.Forms;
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
        [Fact]
        public void Identifiers_typed_on_a_new_card_are_kept_as_the_cards_letters()
        {
            using (var file = Start())
            {
                Click(file, "Card");
                var card = Loaded(file, UIViewType.Card);
                Field(card, null, "Name").Text = "Harbour Cafe";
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
                foreach (var (screen, step) in new[] { (UIViewType.ImportAssistFileSelect, "Clear Count"), (UIViewType.InTrayEmailIn, "Get Unique Email Address"), (UIViewType.ESAPayrolls, "Save Link Account"), (UIViewType.SendToAccountant, "Save Session Setting") })
                {
                    Assert.DoesNotContain(Buttons(ScreenReachTests.FromScreensMenu(file, screen)), b => b.Text == step);
                }
                Assert.Contains("@", Field(View(file, UIViewType.InTrayEmailIn), null, "Unique Email Address").Text);
                var accountant = (ComboBox)Field(View(file, UIViewType.SendToAccountant), null, "Link Accountant Card Id");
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
                grid.Rows[0].Cells["Name"].Value = "Region";
                Choose(names, "Names", "Price Levels");
                grid.Rows[0].Cells["Name"].Value = "Trade";
                Press(names, "Record");
                Click(file, "Card");
                Choose(Loaded(file, UIViewType.Card), "Kind", "Customer");
                Field(Loaded(file, UIViewType.Card), null, "Name").Text = "Harbour Cafe";
                Press(View(file, UIViewType.Card), "Record");
                var card = PayrollReachTests.Open(file, UIViewType.CardList, r => ((UICard)r).Name == "Harbour Cafe", UIViewType.Card);
                Press(card, "Selling Details");
                Choose(View(file, UIViewType.CardSellingDetails), "Price Level Id", "Trade");
                Press(View(file, UIViewType.CardSellingDetails), "Record");
                Press(card, "Record");

                file.Reopen();
                grid = ScreenReachTests.FromScreensMenu(file, UIViewType.CustomListsFieldsandNames).Controls.OfType<DataGridView>().Single();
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
                foreach (var row in batch.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Where(r => new[] { "Balance Sheet", "Profit & Loss" }.Contains(((UIReportBatchLine)r.DataBoundItem).Name)))
                {
                    row.Cells["Batch"].Value = true;
                }
                Press(batch, "Record");
                WaitFor(() => Rows(list).Count == 1);

                file.Reopen();
                list = ScreenReachTests.FromScreensMenu(file, UIViewType.ReportBatchesList);
                WaitFor(() => Rows(list).Count == 1);
                Choose(list, "Print Period", "Last month");
                Press(list, "Print");
                var windows = ReportWindowFactory.OpenWindows.ToDictionary(w => w.Text, w => ((TextBox)w.Controls[0]).Lines);
                ReportWindowFactory.OpenWindows.ToList().ForEach(w => w.Close());
                Assert.Equal(new[] { "BalanceSheet", "ProfitAndLoss" }, windows.Keys.OrderBy(t => t));
                var month = new System.DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, 1);
                Assert.All(windows.Values, lines => Assert.Equal(new[] { "FROMDATE = " + month.AddMonths(-1), "TODATE = " + month.AddDays(-1) }, lines.Skip(2)));
            }
        }
    }
}
