using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Screens that open ready for their job: print screens on their tabs, the contact log on a card of its filter.</summary>
    [Collection("Company file")]
    public class ScreensReadyTests
    {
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
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Customer, CardID = "C1", Name = "Harbour Cafe" });
                database.Table<SaleEvent>().Add(new SaleEvent { Id = 1, CardId = 1, InvoiceNumber = "00000001", DateOccurred = DateTime.Today, TotalAmount = 110m });
                database.Save();
                var screens = (ToolStripMenuItem)file.Window.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "&Screens");
                screens.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "PrintInvoices").PerformClick();

                var tabs = Descendant<TabControl>(View(file, UIViewType.PrintInvoices));
                Assert.Equal(new[] { "Print Invoices Printing", "Print Invoices Email" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                var printing = Descendant<GenericView>(tabs.TabPages[0]);
                WaitFor(() => Rows(printing).Count > 0);
                Assert.Equal("00000001", Rows(printing).Cast<UIPrintInvoicesSummary>().Single().InvoiceNumber);
            }
        }
    }
}
