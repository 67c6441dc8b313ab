using System;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Jobs on cards, inventory and data in and out, each run from the program's own screens and buttons.</summary>
    [Collection("Company file")]
    public class CardsInventoryDataJobsTests
    {
        [Fact]
        public void A_customers_aged_analysis_lists_what_it_owes_from_its_card()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", CompanyName = "Harbour Cafe" });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 1, InvoiceNumber = "00000001", DateOccurred = DateTime.Today, DueDate = DateTime.Today, TotalAmount = 110m, AmountPaid = 10m });
                database.Save();
                file.Presenter.ShowUIView(UIViewType.Card, new EntityInfo(null, 1, EditMode.Edit, CardType.Customer));

                Press(View(file, UIViewType.Card), "Launch Aged Analysis");
                var analysis = View(file, UIViewType.ReceivableAnalysis);
                WaitFor(() => Rows(analysis).Count > 0);
                var row = Rows(analysis).Cast<UIAgedTransactionItem>().Single();
                Assert.Equal("00000001", row.Number);
                Assert.Equal(100m, row.BalanceDue);
            }
        }
    }
}
