using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Screens reached from the program's start (Screens menu, Command Centre, a list's buttons) do their job through the generic view.</summary>
    [Collection("Company file")]
    public class ScreenReachTests
    {
        private static OpenCompanyFile Start()
        {
            var file = new OpenCompanyFile();
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            return file;
        }

        [Fact]
        public void The_layout_chosen_on_a_purchase_quote_is_the_quotes_layout()
        {
            using (var file = Start())
            {
                file.Presenter.ShowUIView(UIViewType.PurchaseBill, new EntityInfo(typeof(IPurchaseQuote), null, EditMode.New));
                var quote = View(file, UIViewType.Purchases_EnterNewQuote);
                var layout = (ComboBox)ViewFieldsTests.Field(quote, null, "Enter Purchases Layout Type");
                var record = ((EnterPurchasesQuoteController)quote.Controller).DataRecord;
                Assert.Equal(LayoutType.Service, layout.SelectedItem);
                layout.SelectedIndex = layout.Items.IndexOf(LayoutType.Item);
                Assert.Equal(LayoutType.Item, record.EnterPurchasesLayoutType);
            }
        }
    }
}
