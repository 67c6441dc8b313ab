/*
 * Drives the sale and purchase screens through the window to check that a record is saved with the
 * due date its screen displayed, and that overdue counts follow from that date. Each test opens a
 * company file with a customer card and enters records by clicking buttons and editing fields. It
 * then reopens the file to read the stored rows straight from the database tables, and checks the
 * Command Centre tiles or the To Do List rows. Dated and Converted wrap the two repeated paths:
 * entering a backdated record, and converting a register row into the next kind of record while
 * capturing the displayed due date before it is recorded.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using VALNEVIK.Huxley.App.Views;
using Xunit;
using static Huxley.Tests.NewRecordKindsTests;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>A sale, or an order or quote converted, is kept due on the day its terms give, the day its screen shows, so the Command Centre and the To Do List count it overdue from then.</summary>
    [Collection("Company file")]
    public class DueDateTests
    {
        [Fact]
        public void A_sale_dated_back_is_kept_due_as_its_terms_give_and_counted_overdue()
        {
            using (var file = WithCard(CardType.Customer))
            {
                // The sale goes in through the same button a user presses, so the screen's own
                // code works out the due date.
                Click(file, "SaleInvoice");
                var sale = Loaded(file, UIViewType.SaleInvoiceView);
                ((DateTimePicker)ViewFieldsTests.Field(sale, null, "Date Occurred")).Value = DateTime.Today.AddDays(-40);
                // The due date shown follows the date, as the terms give it.
                Application.DoEvents();
                // Read only after the pending events have run, so the text reflects the date set
                // 40 days back and not the date the screen opened with.
                var shown = ViewFieldsTests.Field(sale, null, "Due Date").Text;
                // The shown text must be captured before recording, while the screen is still
                // open.
                Record(file, UIViewType.SaleInvoiceView, AccountType.Revenue, 100m);

                // Reopening drops whatever was held in memory, so the due date checked next is the
                // one written to the file.
                file.Reopen();
                var stored = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleEvent>().Single();
                // Both sides are cut to the date, so the time part of the stored value can't fail
                // the check.
                Assert.Equal(DateTime.Parse(shown).Date, stored.DueDate.Date);
                file.Window.ShowCommandCentre();
                var tiles = StartUsersDataReachTests.Descendants(View(file, UIViewType.CommandCentre)).OfType<Label>().ToList();
                // The tiles fill in on their own, and a text still ending in an ellipsis is not
                // yet loaded, so the check waits until no tile ends that way.
                WaitFor(() => tiles.All(t => !t.Text.EndsWith("...")));
                // Dated 40 days back, the sale's due date has already passed, so it is the one
                // overdue invoice.
                Assert.Contains("Overdue invoices: 1", tiles.Select(t => t.Text));
            }
        }

        [Fact]
        public void Orders_and_quotes_converted_are_kept_due_on_the_day_their_screens_show()
        {
            using (var file = WithCard(CardType.Customer))
            {
                // Casting the active file to the database type gives direct table access, used
                // here to add a supplier card before any screen opens.
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The purchase screens need a supplier card, and Id 2 keeps clear of card 1; Save
                // stores it so the screens opened afterwards can find it.
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Supplier, CardID = "C1", Name = "Harbour Cafe" });
                database.Save();
                // All records share one date so that Converted can filter every register from it.
                var back = DateTime.Today.AddDays(-40);
                // A sale order, a quote and a purchase order, each dated 40 days back, due in 30 days by the cards' terms.
                foreach (var kind in new[] { (EnterSalesFormType.SaleOrder, UIViewType.SaleOrderView), (EnterSalesFormType.SaleQuote, UIViewType.SaleQuoteView) })
                {
                    // Each kind starts from the sale invoice button, and choosing the kind
                    // switches the screen, so Dated waits on the order or quote view and not the
                    // invoice view.
                    Click(file, "SaleInvoice");
                    Choose(Loaded(file, UIViewType.SaleInvoiceView), "Kind", kind.Item1.ToString());
                    Dated(file, kind.Item2, back, AccountType.Revenue);
                }
                // Purchases follow the same path from the bill button; the purchase quote's view
                // type has its own name.
                Click(file, "PurchaseBill");
                Choose(Loaded(file, UIViewType.PurchaseBillView), "Kind", EnterPurchasesFormType.Order.ToString());
                Dated(file, UIViewType.PurchaseOrder, back, AccountType.Expense);
                Click(file, "PurchaseBill");
                Choose(Loaded(file, UIViewType.PurchaseBillView), "Kind", EnterPurchasesFormType.Quote.ToString());
                Dated(file, UIViewType.Purchases_EnterNewQuote, back, AccountType.Expense);

                // Orders are converted before quotes, because the order made from the quote would
                // otherwise be a second row in the Orders list, and Converted accepts any row.
                var shown = new[]
                {
                    Converted(file, "SalesRegister", "Orders", back, "Convert to Invoice", UIViewType.SaleInvoiceView),
                    Converted(file, "SalesRegister", "Quotes", back, "Convert to Order", UIViewType.SaleOrderView),
                    Converted(file, "PurchaseRegister", "Orders", back, "Convert to Bill", UIViewType.PurchaseBillView),
                };
                // Dated 40 days back on 30-day terms, each is due 10 days before today: for
                // example, dated on the 1st, due on the 31st.
                Assert.All(shown, due => Assert.Equal(back.AddDays(30), due));
                // A purchase quote made into an order is dated today, and due from today.
                var quoted = Converted(file, "PurchaseRegister", "Quotes", back, "Convert to Order", UIViewType.PurchaseOrder);
                // So its due date is 30 days from today, not 30 days from the quote's date.
                Assert.Equal(DateTime.Today.AddDays(30), quoted);

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Compared in the same order as the conversions: the invoice, the order made from
                // the quote, and the bill. Single holds only if each table has exactly one row, so
                // the converted sale order is no longer stored as an order.
                Assert.Equal(shown, new[] { database.Table<SaleEvent>().Single().DueDate, database.Table<SaleOrder>().Single().DueDate, database.Table<PurchaseEvent>().Single().DueDate }.Select(d => d.Date));
                // The order made from the quote is picked out as the one dated today.
                Assert.Equal(quoted, database.Table<PurchaseOrder>().Single(o => o.DateOccurred.Date == DateTime.Today).DueDate.Date);
                file.Window.ShowCommandCentre();
                var tiles = StartUsersDataReachTests.Descendants(View(file, UIViewType.CommandCentre)).OfType<Label>().ToList();
                WaitFor(() => tiles.All(t => !t.Text.EndsWith("...")));
                // Still one overdue invoice: the order converted to an invoice is the only sale
                // stored as an invoice.
                Assert.Contains("Overdue invoices: 1", tiles.Select(t => t.Text));
                // The To Do List's payables list the bill 10 days overdue.
                Click(file, "ToDoList");
                // The tab control is looked up by name through the nested controls.
                var toDo = View(file, UIViewType.ToDoList).Controls.Find("Tabs", true).OfType<TabControl>().Single();
                toDo.SelectedIndex = 1;
                // The bill, dated 40 days back on 30-day terms, is 10 days past due, and Single
                // also shows it is the only open purchase listed.
                Assert.Equal(10, ((UIOpenPurchaseItem)Rows(ViewFieldsTests.All(toDo.SelectedTab).OfType<GenericView>().Single()).Cast<object>().Single()).DaysOverdue);
            }
        }

        [Fact]
        public void A_sales_and_a_bills_terms_come_from_the_card_and_are_kept_as_typed_on_the_screen_and_through_terms()
        {
            using (var file = WithCard(CardType.Customer))
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Supplier, CardID = "C1", Name = "Harbour Cafe" });
                // Both cards get 14-day terms, the customer through its selling details and the
                // supplier through its buying details, so each screen can read the side that fits
                // it.
                database.Table<Card>().Single(c => c.Id == 1).SellingDetails.CreditTerms.NumberOfDaysForBalanceDue = 14;
                database.Table<Card>().Single(c => c.Id == 2).BuyingDetails.CreditTerms.NumberOfDaysForBalanceDue = 14;
                database.Save();
                // The same steps run once for a sale and once for a bill, each paired with the
                // view type and account type that Record needs.
                foreach (var (button, viewType, account) in new[] { ("SaleInvoice", UIViewType.SaleInvoiceView, AccountType.Revenue), ("PurchaseBill", UIViewType.PurchaseBillView, AccountType.Expense) })
                {
                    Click(file, button);
                    var screen = Loaded(file, viewType);
                    Choose(screen, "Card", "C1  Harbour Cafe");
                    var days = ViewFieldsTests.Field(screen, "Credit Terms", "Number Of Days For Balance Due");
                    // 14 confirms the days were copied from the chosen card.
                    Assert.Equal("14", days.Text);
                    // The typed 7 takes the card's place for this record only.
                    days.Text = "7";
                    // The terms window opened from the screen must carry the typed 7 and a payment
                    // type of a given number of days.
                    Press(screen, "Terms");
                    var terms = View(file, UIViewType.CreditTerms);
                    Assert.Equal("7", ViewFieldsTests.Field(terms, "Credit Terms", "Number Of Days For Balance Due").Text);
                    Assert.Equal("In a given number of days", ViewFieldsTests.Field(terms, "Credit Terms", "Payment Type").Text);
                    var discount = ViewFieldsTests.Field(terms, "Credit Terms", "Number Of Days For Discount");
                    // A word for the days is refused: the terms keep their days, and the dates they give.
                    discount.Text = "five";
                    // The discount date stays on today, the value it had before any days were
                    // accepted.
                    Assert.Equal(DateTime.Today.ToShortDateString(), ViewFieldsTests.Field(terms, null, "Discount Date").Text);
                    discount.Text = "5";
                    // Pumping events lets the discount date be worked out again from the accepted
                    // 5.
                    Application.DoEvents();
                    // 5 days from today: for example, the 10th gives the 15th.
                    Assert.Equal(DateTime.Today.AddDays(5).ToShortDateString(), ViewFieldsTests.Field(terms, null, "Discount Date").Text);
                    // Closing the terms window leaves the sale or bill screen in front to be
                    // recorded.
                    Press(terms, "Close");
                    Record(file, viewType, account, 100m);
                }

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Pairs each stored record's terms with its due date, so one assertion covers both
                // tables.
                foreach (var (stored, due) in new[] { (database.Table<SaleEvent>().Single().CreditTerms, database.Table<SaleEvent>().Single().DueDate), (database.Table<PurchaseEvent>().Single().CreditTerms, database.Table<PurchaseEvent>().Single().DueDate) })
                {
                    // The record is dated today, so the typed 7 days, not the card's 14, set the
                    // due date, and the discount keeps the 5 typed in the terms window.
                    Assert.Equal((7, 5, DateTime.Today.AddDays(7)), (stored.NumberOfDaysForBalanceDue, stored.NumberOfDaysForDiscount, due.Date));
                }
            }
        }

        /// <summary>The new record of that screen dated back, recorded for card C1 with a line.</summary>
        private static void Dated(OpenCompanyFile file, UIViewType viewType, DateTime date, AccountType accountType)
        {
            ((DateTimePicker)ViewFieldsTests.Field(Loaded(file, viewType), null, "Date Occurred")).Value = date;
            // The date is set on the loaded screen before Record, so the record is saved
            // backdated.
            Record(file, viewType, accountType, 100m);
        }

        /// <summary>The register's one row of that kind from the date, converted by the button and recorded; the due date its screen showed.</summary>
        private static DateTime Converted(OpenCompanyFile file, string register, string kind, DateTime from, string button, UIViewType viewType)
        {
            Click(file, register);
            // The register's view type shares its name with its button, so the string is parsed
            // into the enum; a name with no match makes Enum.Parse throw.
            var view = View(file, (UIViewType)Enum.Parse(typeof(UIViewType), register));
            ((DateTimePicker)ViewFieldsTests.Field(view, null, "From Date")).Value = from;
            Choose(view, "List Type", kind);
            // The list may fill after the filter changes, so the call waits for at least one row.
            WaitFor(() => Rows(view).Count > 0);
            // Any row is accepted, which relies on the filter leaving only the intended one.
            LedgerKindsTests.ChooseRow(view, r => true);
            Press(view, button);
            // The due date text on the screen opened by the conversion is parsed and cut to the
            // date before recording, so the value returned is what the user saw.
            var shown = DateTime.Parse(ViewFieldsTests.Field(Loaded(file, viewType), null, "Due Date").Text).Date;
            Press(View(file, viewType), "Record");
            // Closing the register means the next call starts from a fresh one.
            view.Close();
            return shown;
        }
    }
}
