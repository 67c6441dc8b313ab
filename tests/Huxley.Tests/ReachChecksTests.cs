/*
 * Drives two print jobs end to end through the screens. A purchase order flagged to print and a
 * rent cheque are each ticked on their print screen and printed. Each is then checked by the PDF
 * that lands in the company's printed folder and by the stored flag, read back after the file is
 * reopened.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Jobs checked from the program's start: printing purchase orders and cheques on their print screens.</summary>
    [Collection("Company file")]
    public class ReachChecksTests
    {
        /// <summary>
        /// Answers the PDFs in the file's Company Printed folder, or an empty array when the folder
        /// does not exist, so Assert.Single fails rather than GetFiles throwing.
        /// </summary>
        private static string[] Printed(OpenCompanyFile file) =>
            Directory.Exists(Path.Combine(file.Folder, "Company Printed")) ? Directory.GetFiles(Path.Combine(file.Folder, "Company Printed"), "*.pdf") : new string[0];

        [Fact]
        public void A_purchase_order_to_be_printed_is_printed_from_the_print_purchases_screen_and_marked_printed()
        {
            using (var file = new OpenCompanyFile())
            {
                SalesPurchasesJobsTests.PurchasesSetup(file);
                var order = SalesPurchasesJobsTests.NewPurchase(file, UIViewType.PurchaseOrder, 25m);
                ((EnterPurchasesOrderController)order.Controller).DataRecord.DeliveryStatus = UIDocumentAction.ToPrint;
                // The status was set to ToPrint before recording, which stores the order with
                // DocumentAction.Print and puts it on the print screen.
                Press(order, "Record");
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                Assert.Equal(DocumentAction.Print, database.Table<PurchaseOrder>().Single().DocumentAction);

                var print = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintPurchases);
                // The print screen is tabbed; its rows live in the GenericView that is the
                // selected tab's first control.
                var printing = (GenericView)ViewFieldsTests.All(print).OfType<TabControl>().Single().SelectedTab.Controls[0];
                // Rows load after the screen opens, so the test waits for them before ticking the
                // only one.
                WaitFor(() => Rows(printing).Count > 0);
                Rows(printing).Cast<UIPrintPurchasesSummary>().Single().Checked = true;
                Press(printing, "Print");

                Assert.Single(Printed(file));
                // Reopening reads the flag from the stored file, not from the screen's copy.
                file.Reopen();
                Assert.Equal(DocumentAction.None, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<PurchaseOrder>().Single().DocumentAction);
            }
        }

        [Fact]
        public void An_unprinted_cheque_of_the_first_bank_account_is_printed_from_the_print_cheques_screen_and_marked_printed()
        {
            using (var file = LedgerBankingJobsTests.NewFile())
            {
                // Paying rent from account 1110 leaves one cash payment whose cheque is not yet
                // printed, the single row the cheques screen lists.
                LedgerBankingJobsTests.PayRent(file, LedgerBankingJobsTests.AccountId(file, AccountType.Asset, "1110"), 55m);

                var cheques = ScreenReachTests.FromScreensMenu(file, UIViewType.PrintingCheques);
                WaitFor(() => Rows(cheques).Count > 0);
                Rows(cheques).Cast<UIPrintingChequesSummary>().Single().Checked = true;
                Press(cheques, "Print");

                Assert.Single(Printed(file));
                file.Reopen();
                Assert.True(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<CashPayment>().Single().ChequeAlreadyPrinted);
            }
        }
    }
}
