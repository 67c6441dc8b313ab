using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Cards;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>A new record of the kind chosen, from the Command Centre, the Screens menu and a list's New, recorded and read back after reopening.</summary>
    [Collection("Company file")]
    public class NewRecordKindsTests
    {
        private static OpenCompanyFile Start()
        {
            var file = LedgerBankingJobsTests.NewFile();
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            file.Presenter.ShowUIView(UIViewType.CommandCentre, EntityInfo.Empty);
            return file;
        }

        /// <summary>Clicks the Command Centre's button on the first tab that has it.</summary>
        private static void Click(OpenCompanyFile file, string name)
        {
            var button = View(file, UIViewType.CommandCentre).Controls.Find(name, true).OfType<Button>().First();
            var page = (TabPage)button.Parent.Parent;
            ((TabControl)page.Parent).SelectedTab = page;
            button.PerformClick();
        }

        /// <summary>Picks the item of that text in the drop-down beside the label.</summary>
        private static void Choose(GenericView view, string label, string text)
        {
            var choice = (ComboBox)ViewFieldsTests.Field(view, null, label);
            choice.SelectedIndex = choice.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == text);
        }

        private static GenericView Loaded(OpenCompanyFile file, UIViewType viewType)
        {
            WaitFor(() => ((IControllerBusinessObject)View(file, viewType)?.Controller)?.GetDataRecord() != null);
            return View(file, viewType);
        }

        private static T Stored<T>(OpenCompanyFile file) where T : class => ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<T>().Single();

        [Fact]
        public void A_card_is_made_of_the_kind_chosen_on_the_card_list_or_picked_on_a_new_card()
        {
            using (var file = Start())
            {
                Click(file, "CardList");
                Choose(View(file, UIViewType.CardList), "Kind", "Supplier");
                Press(View(file, UIViewType.CardList), "New");
                ViewFieldsTests.Field(Loaded(file, UIViewType.Card), null, "Name").Text = "Dockside Supplies";
                Press(View(file, UIViewType.Card), "Record");
                Click(file, "Card");
                Choose(Loaded(file, UIViewType.Card), "Kind", "Customer");
                ViewFieldsTests.Field(Loaded(file, UIViewType.Card), null, "Name").Text = "Harbour Cafe";
                Press(View(file, UIViewType.Card), "Record");

                file.Reopen();
                var cards = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Card>();
                Assert.Equal(new[] { CardType.Customer, CardType.Supplier }, new[] { "Harbour Cafe", "Dockside Supplies" }.Select(n => cards.Single(c => c.Name == n).Type).ToArray());
            }
        }

        [Fact]
        public void A_new_sale_picked_as_an_order_is_recorded_as_one_and_the_registers_quotes_make_a_quote()
        {
            using (var file = Start())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Save();
                var income = database.Table<Account>().First(a => a.AccountType == AccountType.Revenue && !a.IsHeader);
                Click(file, "SaleInvoice");
                Choose(Loaded(file, UIViewType.SaleInvoiceView), "Kind", "Order");
                Assert.Null(View(file, UIViewType.SaleInvoiceView));
                var order = Loaded(file, UIViewType.SaleOrderView);
                Choose(order, "Card", "C1  Harbour Cafe");
                Press(order, "Add Line");
                var line = order.Controls.OfType<DataGridView>().Single().Rows[0];
                line.Cells["Account"].Value = ((DataGridViewComboBoxCell)line.Cells["Account"]).Items.Cast<string>().First(a => a.EndsWith(income.Name));
                line.Cells["Amount"].Value = 80m;
                Press(order, "Record");

                Click(file, "SalesRegister");
                Choose(View(file, UIViewType.SalesRegister), "List Type", "Quotes");
                Press(View(file, UIViewType.SalesRegister), "New");
                Assert.Equal(EditMode.New, Loaded(file, UIViewType.SaleQuoteView).Controller.EntInfo.Mode);
                file.Reopen();
                Assert.Equal(80m, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleOrder>().Single().Lines.Single().Amount);
            }
        }
    }
}
