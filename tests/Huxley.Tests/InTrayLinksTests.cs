/*
 * Drives the in tray through its screens on a company file from NewRecordKindsTests.Start, after a
 * rent payment of 55 is recorded so the link screen has a payment to find. Two documents are
 * written beside the file and added to the in tray. Linking one drops it from the grid of the in
 * tray, which stays open the whole time. Creating a new spend money from the other empties the
 * list until that spend money screen is closed unrecorded, and then the document is listed again.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>The open In Tray follows the links made from it, without being reopened.</summary>
    [Collection("Company file")]
    public class InTrayLinksTests
    {
        /// <summary>
        /// Reads the names bound to the rows of the first grid among the view's controls and sorts
        /// them, so the checks do not depend on the grid's row order.
        /// </summary>
        private static string[] Listed(GenericView inTray) => ViewFieldsTests.All(inTray).OfType<DataGridView>().First().Rows.Cast<DataGridViewRow>().Select(r => ((UIDocument)r.DataBoundItem).Name).OrderBy(n => n).ToArray();

        [Fact]
        public void The_open_in_tray_drops_a_document_once_linked_and_lists_it_again_when_its_new_spend_money_closes_unrecorded()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                LedgerBankingJobsTests.PayRent(file, database.Table<Account>().First(a => a.SubType == SubAccountType.Bank && !a.IsHeader).Id, 55m);
                var names = new[] { "Receipt.pdf", "Bill.pdf" }.Select(n => Path.Combine(file.Folder, n)).ToArray();
                names.ToList().ForEach(n => File.WriteAllBytes(n, new byte[] { 1 }));
                var inTray = ScreenReachTests.FromScreensMenu(file, UIViewType.InTray);
                inTray.AddInTrayDocuments(names);

                InTrayTests.Choose(inTray, d => ((UIDocument)d).Name == "Receipt.pdf");
                // The handler is registered before the in tray's link button is pressed, because
                // the press is what opens the link screen. It moves From Date six days back so
                // today's payment of 55 falls in the range, then searches, picks that payment and
                // links.
                OnlineSignInAndFilesTests.WhenShown(file, UIViewType.InTrayLinkToExistingSpendMoney, link =>
                {
                    ((DateTimePicker)ViewFieldsTests.Field(link, "Link Existing Spend Money Filter", "From Date")).Value = DateTime.Today.AddDays(-6);
                    Press(link, "Search");
                    InTrayTests.Choose(link, r => ((UIInTrayPaymentSummary)r).Amount == 55m);
                    Press(link, "Link");
                });
                Press(inTray, "Link To Existing Spend Money");
                // WaitFor only polls and does not fail, so the assert after it reports the actual
                // list if the grid never refreshed.
                WaitFor(() => Listed(inTray).SequenceEqual(new[] { "Bill.pdf" }));
                Assert.Equal(new[] { "Bill.pdf" }, Listed(inTray));

                InTrayTests.Choose(inTray, d => ((UIDocument)d).Name == "Bill.pdf");
                Press(inTray, "Create New Spend Money With Attached Document");
                ScreenReachTests.Loaded(inTray);
                // While the new spend money screen holds Bill.pdf, the document is out of the
                // list.
                Assert.Empty(Listed(inTray));
                View(file, UIViewType.AccountPaySpendMoneyOut).Close();
                // Closing the spend money screen without Record gives the document back to the in
                // tray, with no reload asked for.
                WaitFor(() => Listed(inTray).Length == 1);
                Assert.Equal(new[] { "Bill.pdf" }, Listed(inTray));
            }
        }
    }
}
