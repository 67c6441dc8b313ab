using System;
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
    /// <summary>A sale is kept due on the day its terms give, the day its screen shows, so the Command Centre counts it overdue from then.</summary>
    [Collection("Company file")]
    public class DueDateTests
    {
        [Fact]
        public void A_sale_dated_back_is_kept_due_as_its_terms_give_and_counted_overdue()
        {
            using (var file = WithCard(CardType.Customer))
            {
                Click(file, "SaleInvoice");
                var sale = Loaded(file, UIViewType.SaleInvoiceView);
                ((DateTimePicker)ViewFieldsTests.Field(sale, null, "Date Occurred")).Value = DateTime.Today.AddDays(-40);
                // The due date shown follows the date, as the terms give it.
                Application.DoEvents();
                var shown = ViewFieldsTests.Field(sale, null, "Due Date").Text;
                Record(file, UIViewType.SaleInvoiceView, AccountType.Revenue, 100m);

                file.Reopen();
                var stored = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleEvent>().Single();
                Assert.Equal(DateTime.Parse(shown).Date, stored.DueDate.Date);
                file.Window.ShowCommandCentre();
                var tiles = StartUsersDataReachTests.Descendants(View(file, UIViewType.CommandCentre)).OfType<Label>().ToList();
                WaitFor(() => tiles.All(t => !t.Text.EndsWith("...")));
                Assert.Contains("Overdue invoices: 1", tiles.Select(t => t.Text));
            }
        }
    }
}
