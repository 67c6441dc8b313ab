/*
 * Tests list screens the way a user works them: open a list, press a New button, fill in the
 * record screen and press Record, then select the row and press Open, change it and press Record
 * again. The file is then reopened and the stored item is read through its service, to prove both
 * the add and the change were saved. Start shows the main window so that screens open as its child
 * windows. Open selects a grid row and returns the record screen it opened. Press, View, Rows and
 * WaitFor come from ViewJoinTests. The tests share an xUnit collection, so they do not run in
 * parallel with other tests in that collection.
 */
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.CustomLists;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>A list's New adds a record on its record screen and Open changes a row there, as the record's screen opens it.</summary>
    [Collection("Company file")]
    public class ListRowsTests
    {
        /// <summary>
        /// The caller disposes the returned file with using. The failing alert is set before any
        /// screen opens, so it is in place for every screen.
        /// </summary>
        private static OpenCompanyFile Start()
        {
            var file = new OpenCompanyFile();
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            return file;
        }

        /// <summary>Chooses the list's row and opens it, answering its record screen.</summary>
        private static GenericView Open(OpenCompanyFile file, GenericView list, int row, UIViewType record)
        {
            // The list must hold exactly one grid among its direct controls, or Single throws.
            var grid = list.Controls.OfType<DataGridView>().Single();
            // Rows load after the list opens, so this waits until the wanted row exists.
            WaitFor(() => grid.Rows.Count > row);
            // Windows Forms throws when the current cell is set to a cell in a hidden column, so
            // the first visible cell is chosen.
            grid.CurrentCell = grid.Rows[row].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
            Press(list, "Open");
            // Of the open child windows of the record type that have a record, the last one is the
            // screen Open just brought up. Child windows without a record are skipped.
            return file.Window.MdiChildren.OfType<GenericView>().Last(v => v.ViewType == record && v.DataRecord != null);
        }

        [Fact]
        public void A_payroll_category_list_adds_a_category_and_changes_it()
        {
            using (var file = Start())
            {
                var list = ScreenReachTests.FromScreensMenu(file, UIViewType.DeductionPayrollCategory);
                Press(list, "New");
                var detail = View(file, UIViewType.DeductionPayrollCategoryDetail);
                ((UIDeductionPayrollCategory)detail.DataRecord).Name = "Union Fees";
                Press(detail, "Record");
                // Row 0 is the category just added. The assert below expects exactly one deduction
                // category, so the file starts with none.
                detail = Open(file, list, 0, UIViewType.DeductionPayrollCategoryDetail);
                ((UIDeductionPayrollCategory)detail.DataRecord).Name = "Union Dues";
                Press(detail, "Record");

                // Reopening reads the category back from the saved file, so only what Record
                // stored is seen.
                file.Reopen();
                Assert.Equal("Union Dues", file.Context().CreateService<IIntDeductionPayrollCategoryService>().GetAllItems().Single().Name);
            }
        }

        [Fact]
        public void The_super_category_list_adds_a_category_of_the_kind_chosen()
        {
            using (var file = Start())
            {
                var list = ScreenReachTests.FromScreensMenu(file, UIViewType.SuperannuationPayrollCategory);
                // The button pressed decides the kind of super category, and the Open below checks
                // that the kind was kept.
                Press(list, "New Superannuation Deduction Before Tax");
                var detail = View(file, UIViewType.SuperannuationPayrollCategoryDetail);
                ((UISuperannuationPayrollCategory)detail.DataRecord).Description = "Salary Sacrifice";
                Press(detail, "Record");
                detail = Open(file, list, 0, UIViewType.SuperannuationPayrollCategoryDetail);
                Assert.True(((UISuperannuationPayrollCategory)detail.DataRecord).IsSuperannuationDeductionBeforeTaxPayrollCategory);
                ((UISuperannuationPayrollCategory)detail.DataRecord).Description = "Salary Sacrifice Super";
                Press(detail, "Record");

                file.Reopen();
                // The Description set on the screen is read back as the stored item's Name.
                Assert.Equal("Salary Sacrifice Super", file.Context().CreateService<IIntSuperannuationDeductionBeforeTaxPayrollCategoryService>().GetAllItems().Single().Name);
            }
        }

        [Fact]
        public void The_custom_list_chosen_adds_a_value_and_changes_it()
        {
            using (var file = Start())
            {
                var list = ScreenReachTests.FromScreensMenu(file, UIViewType.CustomListsValue);
                var choices = list.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<ComboBox>()).ToList();
                // The first combo picks the card type, and the second picks which of that type's
                // custom lists, by index 1. The assert at the end looks up the list by the same
                // type and index.
                choices[0].SelectedItem = CustomListType.Supplier;
                choices[1].SelectedIndex = 1;
                Press(list, "New");
                // Exactly one value screen with a record must be open after New.
                var value = file.Window.MdiChildren.OfType<GenericView>().Single(v => v.ViewType == UIViewType.CustomListsValue && v.DataRecord != null);
                ((UICustomListValue)value.DataRecord).Name = "North";
                Press(value, "Record");
                value = Open(file, list, 0, UIViewType.CustomListsValue);
                ((UICustomListValue)value.DataRecord).Name = "North Coast";
                Press(value, "Record");

                file.Reopen();
                var lists = file.Context().CreateService<ICustomListService>();
                Assert.Equal("North Coast", file.Context().CreateService<ICustomListValueService>().GetAllItems().Single(v => v.CustomListId == lists.GetCustomListByTypeIndex(CustomListType.Supplier, 1).Id).Value);
            }
        }

        [Fact]
        public void The_contact_log_opens_a_log_of_the_card_chosen_on_its_filter()
        {
            using (var file = Start())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Hill Bakery" });
                // The card is saved before the contact log is opened, so the filter can be set to
                // it by name.
                database.Save();
                var list = ScreensReadyTests.ContactLogOf(file, "Hill Bakery");
                Press(list, "New");
                var log = file.Window.MdiChildren.OfType<GenericView>().Single(v => v.ViewType == UIViewType.ContactLog && v.DataRecord != null);
                ((UIContactLog)log.DataRecord).Notes = "Asked for a quote";
                Press(log, "Record");
                // Search runs the card filter again, so the log just recorded appears as row 0
                // before Open.
                Press(list, "Search");
                log = Open(file, list, 0, UIViewType.ContactLog);
                ((UIContactLog)log.DataRecord).Notes = "Quote sent";
                Press(log, "Record");

                file.Reopen();
                Assert.Equal("Quote sent", file.Context().CreateService<IContactLogService>().GetAllItems().Single().Notes);
            }
        }

        [Fact]
        public void The_bank_feed_rule_list_leaves_out_a_rule_made_inactive_until_inactive_rules_are_shown()
        {
            using (var file = Start())
            {
                var list = ScreenReachTests.FromScreensMenu(file, UIViewType.BankFeedsTransactionRuleList);
                // Waits for the list to finish loading before its buttons are pressed.
                ScreenReachTests.Loaded(list);
                foreach (var name in new[] { "Takings", "Old Takings" })
                {
                    Press(list, "New Receive Money");
                    var rule = View(file, UIViewType.BankFeedRule);
                    ((UIBankFeedRule)rule.DataRecord).Name = name;
                    ((CheckBox)ViewFieldsTests.Field(rule, null, "Is Active")).Checked = name == "Takings";
                    Press(rule, "Record");
                }

                // After reopening, the list is opened fresh and loaded again, so its rows come
                // from the saved rules.
                file.Reopen();
                list = ScreenReachTests.FromScreensMenu(file, UIViewType.BankFeedsTransactionRuleList);
                ScreenReachTests.Loaded(list);
                Assert.Equal(new[] { "Takings" }, Rows(list).Cast<UIBankFeedRule>().Select(r => r.Name));
                // Show Inactive lists it again, to be opened and made active.
                ViewFieldsTests.All(list).OfType<CheckBox>().First(c => c.Text == "Show Inactive").Checked = true;
                // With inactive rules shown, both appear, in name order: "Old Takings" before
                // "Takings".
                Assert.Equal(new[] { "Old Takings", "Takings" }, Rows(list).Cast<UIBankFeedRule>().Select(r => r.Name));
            }
        }

        [Fact]
        public void The_bank_feed_rule_list_adds_a_rule_of_the_kind_chosen_and_changes_it()
        {
            using (var file = Start())
            {
                var list = ScreenReachTests.FromScreensMenu(file, UIViewType.BankFeedsTransactionRuleList);
                ScreenReachTests.Loaded(list);
                Press(list, "New Receive Money");
                var rule = View(file, UIViewType.BankFeedRule);
                ((UIBankFeedRule)rule.DataRecord).Name = "Takings";
                Press(rule, "Record");
                rule = Open(file, list, 0, UIViewType.BankFeedRule);
                ((UIBankFeedRule)rule.DataRecord).Name = "Market Takings";
                Press(rule, "Record");

                file.Reopen();
                var stored = file.Context().CreateService<IBankFeedRuleService>().GetAllItems().Single();
                // The stored rule keeps both the changed name and the Receive Money kind chosen by
                // the New button pressed.
                Assert.Equal(("Market Takings", BankFeedRuleType.ReceiveMoney), (stored.Name, stored.RuleType));
            }
        }
    }
}
