/*
 * Drives real forms in an opened company file: rows are seeded straight into the database tables,
 * screens are opened the way a user would open them, and the tests check what those screens show.
 * Descendant finds a nested control by a depth-first walk. ContactLogOf chains the Command Centre,
 * its Contact Log button and the card filter, so both tests reach the log the same way. Rows and
 * WaitFor come from ViewJoinTests, and each test polls with them until rows appear before it
 * asserts.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.Utilities;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Screens that open ready for their job: print screens on their tabs, the contact log on a card of its filter.</summary>
    [Collection("Company file")]
    public class ScreensReadyTests
    {
        /// <summary>
        /// Pre-order search: each child is tested for T and, if it is not one, its whole subtree is
        /// searched before the next sibling. The first match in control order wins, and the result
        /// is null when the subtree holds none.
        /// </summary>
        private static T Descendant<T>(Control control) where T : Control
        {
            return control.Controls.Cast<Control>().Select(c => c as T ?? Descendant<T>(c)).FirstOrDefault(c => c != null);
        }

        [Fact]
        public void Print_invoices_from_the_screens_menu_lists_a_recorded_invoice_on_its_printing_tab()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                // The cast exposes Table and Save, so rows go in without using the sales screens.
                // Save comes before the screen is opened, so the screen can find the rows.
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 1, InvoiceNumber = "00000001", DateOccurred = DateTime.Today, TotalAmount = 110m });
                database.Save();

                var tabs = Descendant<TabControl>(ScreenReachTests.FromScreensMenu(file, UIViewType.PrintInvoices));
                // Tab order matters here, because the next line reads the printing list from tab
                // index 0.
                Assert.Equal(new[] { "Print Invoices Printing", "Print Invoices Email" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                var printing = Descendant<GenericView>(tabs.TabPages[0]);
                WaitFor(() => Rows(printing).Count > 0);
                Assert.Equal("00000001", Rows(printing).Cast<UIPrintInvoicesSummary>().Single().InvoiceNumber);
            }
        }

        /// <summary>The Contact Log from the Command Centre's Card File tab, on the card chosen on its filter.</summary>
        internal static GenericView ContactLogOf(OpenCompanyFile file, string card)
        {
            // Opens the Command Centre on its Card File tab. The ContactLog button is then looked
            // up across all nested controls, and Single requires exactly one match.
            file.Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, CommandCentreTabType.CardFile, new DateTimeProvider(), new ReportFactoryWrapper(), new BrowserUtility()));
            View(file, UIViewType.CommandCentre).Controls.Find("ContactLog", true).OfType<Button>().Single().PerformClick();
            var log = View(file, UIViewType.ContactLog);
            // The filter fields are the children of the first control inside the first GroupBox.
            // The card combo is taken to be the control right after the one whose text is Card, so
            // this depends on that child order.
            var fields = Descendant<GroupBox>(log).Controls[0].Controls.Cast<Control>().ToList();
            var choice = (ComboBox)fields[fields.FindIndex(c => c.Text == "Card") + 1];
            // Matches on the end of the item text, so the item only has to end with the card name.
            // No match gives -1, which in WinForms leaves nothing selected.
            choice.SelectedIndex = choice.Items.Cast<object>().ToList().FindIndex(i => i.ToString().EndsWith(card));
            return log;
        }

        [Fact]
        public void A_contact_log_made_from_the_command_centre_for_the_card_chosen_on_its_filter_is_listed_after_reopening()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<Card>().Add(new Card { Id = 2, Type = CardType.Customer, CardID = "C2", Name = "Hill Bakery" });
                database.Save();

                Press(ContactLogOf(file, "Hill Bakery"), "New");
                // The list view and the new entry share a view type; the entry is told apart as
                // the one holding a DataRecord.
                var entry = file.Window.MdiChildren.OfType<GenericView>().Single(v => v.ViewType == UIViewType.ContactLog && v.DataRecord != null);
                ((UIContactLog)entry.DataRecord).Notes = "Asked for a quote";
                Press(entry, "Record");
                // Reopening before the search checks that the entry was stored and is not just
                // held by the open form. Show is repeated after Reopen, as at the start of the
                // test.
                file.Reopen();
                file.Window.Show();

                var log = ContactLogOf(file, "Hill Bakery");
                Press(log, "Search");
                WaitFor(() => Rows(log).Count > 0);
                Assert.Equal("Asked for a quote", Rows(log).Cast<UIContactLogSummary>().Single().Notes);
            }
        }
    }
}
