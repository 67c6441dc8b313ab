/*
 * Tests of the in tray and its linking screens on a plain OpenCompanyFile, driven mostly through
 * the controllers. AddDocument gets an in tray ready and adds one file through it. Several tests
 * reopen the file to check what was kept on disk and in the database, and then reopen the in tray,
 * which reloads its list. WaitFor pumps window messages while it polls, so load-completed events
 * that arrive on the UI thread can run during the wait. Choose is shared with other test classes
 * and picks a grid row on a real view by a predicate over its bound item.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.InTray;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class InTrayTests
    {
        private static void WaitFor(Func<bool> done)
        {
            // Tries at most 500 times with a 10 ms sleep each, about five seconds, and then
            // returns without failing. Application.DoEvents lets queued UI callbacks run on this
            // thread between checks.
            for (var i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The tests expect kept documents to sit in a "Company In Tray" folder next to the company
        /// file.
        /// </summary>
        private static string InTrayFolder(OpenCompanyFile file) => Path.Combine(file.Folder, "Company In Tray");

        /// <summary>Opens the in tray and adds the file through it, as chosen on the screen.</summary>
        private static InTrayController AddDocument(OpenCompanyFile file, string fileName, byte[] content)
        {
            var inTray = file.Open<InTrayController>(UIViewType.InTray);
            // Every NewDocumentState gets a one-pixel image, so DocumentStateImages has an entry
            // for whichever state an addition ends in.
            foreach (NewDocumentState state in Enum.GetValues(typeof(NewDocumentState)))
            {
                inTray.DocumentStateImages[state] = new Bitmap(1, 1);
            }
            var loaded = false;
            // The handler is subscribed before ResetData, so a completion raised during that call
            // is not missed, and the new document is only added once the list has loaded.
            inTray.OnDataListLoadCompleted += (sender, e) => loaded = true;
            inTray.ResetData();
            WaitFor(() => loaded);
            inTray.AddNewDocument(Path.Combine(file.Folder, fileName), content);
            // Waits until no addition is still Uploading. Rejected files end in other states, such
            // as DocumentType or Empty, so the wait also ends for them.
            WaitFor(() => inTray.DataListAdditions.Count == 0 || inTray.DataListAdditions.All(d => d.DocumentState != NewDocumentState.Uploading));
            return inTray;
        }

        [Fact]
        public void A_document_added_to_the_in_tray_is_kept_beside_the_company_file_and_listed_until_deleted()
        {
            using (var file = new OpenCompanyFile())
            {
                var inTray = AddDocument(file, "Receipt.pdf", new byte[] { 1, 2, 3 });
                Assert.Equal("Receipt.pdf", inTray.DataList.Single().Name);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(InTrayFolder(file), "Receipt.pdf")));
                // This file is written straight into the folder and not added through the screen,
                // yet after the reopen it is listed beside Receipt.pdf, making two entries.
                File.WriteAllBytes(Path.Combine(InTrayFolder(file), "Scanned.png"), new byte[] { 4 });

                file.Reopen();

                inTray = file.Open<InTrayController>(UIViewType.InTray);
                // DataList is null until the reopened in tray has loaded, so the null check comes
                // before the count.
                WaitFor(() => inTray.DataList != null && inTray.DataList.Count == 2);
                Assert.Equal(new[] { "Receipt.pdf", "Scanned.png" }, inTray.DataList.Select(d => d.Name).OrderBy(n => n));

                // Deleting through the controller removes the file from disk at once, before any
                // reopen.
                inTray.DeleteDocument(inTray.DataList.Single(d => d.Name == "Receipt.pdf").DocumentId);
                Assert.False(File.Exists(Path.Combine(InTrayFolder(file), "Receipt.pdf")));

                file.Reopen();

                inTray = file.Open<InTrayController>(UIViewType.InTray);
                WaitFor(() => inTray.DataList != null && inTray.DataList.Count == 1);
                Assert.Equal("Scanned.png", inTray.DataList.Single().Name);
            }
        }

        [Fact]
        public void A_document_linked_to_a_payment_leaves_the_in_tray_and_can_be_neither_deleted_nor_linked_again()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The card and a payment of 55 dated today are written straight to the tables and
                // saved before the link screen opens, so its search can find them.
                database.Table<Card>().Add(new Card { Id = 1, Name = "Office Supplies" });
                database.Table<CashPayment>().Add(new CashPayment { Id = 1, EventId = "CHQ1", CardId = 1, DateOccurred = DateTime.Today, PaidAmount = 55m, UID = Guid.NewGuid() });
                database.Save();
                var document = AddDocument(file, "Invoice.pdf", new byte[] { 9 }).DataList.Single();

                // The EntityInfo carries the in tray document, which is the one the link screen
                // links.
                var link = file.Open<LinkExistingSpendMoneyController>(UIViewType.InTrayLinkToExistingSpendMoney, new EntityInfo(null, null, EditMode.AddNew, document));
                // A range from six days back to today includes the payment dated today, and the
                // list then holds exactly that one row.
                link.Filter.FromDate = DateTime.Today.AddDays(-6);
                link.Filter.ToDate = DateTime.Today;
                WaitFor(() => link.DataList != null && link.DataList.Count == 1);
                var payment = link.DataList.Single();
                Assert.Equal("Office Supplies", payment.Payee);
                Assert.True(link.LinkDocument(payment.BusinessObject));
                // Linking the same document a second time returns false instead of adding a second
                // link.
                Assert.False(link.LinkDocument(payment.BusinessObject));

                file.Reopen();

                var inTray = file.Open<InTrayController>(UIViewType.InTray);
                WaitFor(() => inTray.DataList != null);
                Assert.Empty(inTray.DataList);
                // The in tray's session context is built directly, without a screen, so
                // DeleteDocument can be called on a document that the list no longer shows.
                var session = (IInTrayContext)UIContextFactoryFor(file, typeof(InTrayController));
                var refused = Assert.Throws<HuxleyApplicationException>(() => session.DeleteDocument(document.DocumentId));
                Assert.Equal(ExceptionCodes.InTrayLinkedDocumentCannotBeDeleted, refused.Code);
                // After the refused delete the linked document's file is still on disk.
                Assert.True(File.Exists(Path.Combine(InTrayFolder(file), "Invoice.pdf")));
            }
        }

        [Fact]
        public void Linking_to_a_bill_lists_open_bills_without_a_document_unless_all_are_asked_for()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 1, Name = "Paper Co" });
                // Bill 00000001 owes all of its 80. Bill 00000002 has 30 paid of 30, so only the
                // first is open.
                database.Table<PurchaseEvent>().Add(new PurchaseEvent { Id = 1, Uid = Guid.NewGuid(), CardId = 1, PurchaseNumber = "00000001", DateOccurred = DateTime.Today, TotalAmount = 80m });
                database.Table<PurchaseEvent>().Add(new PurchaseEvent { Id = 2, Uid = Guid.NewGuid(), CardId = 1, PurchaseNumber = "00000002", DateOccurred = DateTime.Today, TotalAmount = 30m, AmountPaid = 30m });
                database.Save();
                var document = AddDocument(file, "Bill.pdf", new byte[] { 7 }).DataList.Single();

                var link = file.Open<LinkExistingBillController>(UIViewType.InTrayLinkToExisting, new EntityInfo(null, null, EditMode.AddNew, document));
                // Waits for IsDataLoaded as well, since a non-null list may still be loading.
                WaitFor(() => link.DataList != null && link.IsDataLoaded);
                var open = link.DataList.Single();
                Assert.Equal("00000001", open.Number);
                Assert.True(link.LinkDocument(open.BusinessObject));

                // Once linked, bill 00000001 has a document, so the default filter (open bills
                // without a document) lists nothing.
                Reload(link);
                Assert.Empty(link.DataList);
                // Both flags are needed: IsStatusAll brings in the paid bill 00000002, and
                // ShowAttached brings back 00000001 with its document.
                link.Filter.IsStatusAll = true;
                link.Filter.ShowAttached = true;
                Reload(link);
                // Ordered by number: 00000001 has the document and 00000002 does not.
                Assert.Equal(new[] { true, false }, link.DataList.OrderBy(b => b.Number).Select(b => b.HasDocument));
            }
        }

        [Fact]
        public void A_document_in_the_in_tray_is_read_back_for_viewing_and_an_unknown_one_is_not()
        {
            using (var file = new OpenCompanyFile())
            {
                // A GUID name keeps this document apart from other files; the unknown document's
                // name differs from it by a leading "x".
                var name = Guid.NewGuid().ToString("N") + ".pdf";
                var document = AddDocument(file, name, new byte[] { 5, 6 }).DataList.Single().BusinessObject;
                var viewer = new PdfViewerController((IUICompanyFile)file.Presenter.ActiveCompanyFile);

                var unknown = new Document { DocumentId = Guid.NewGuid().ToString(), FileName = "x" + name };
                // The results come back in input order: a copy path for the kept document and null
                // for the one the file does not hold. The test deletes the copy afterwards.
                var copies = viewer.DownloadS3Files(new System.Collections.Generic.List<VALNEVIK.Huxley.API.Entities.IDocument> { document, unknown }, null);

                Assert.Equal(new byte[] { 5, 6 }, File.ReadAllBytes(copies[0]));
                Assert.Null(copies[1]);
                File.Delete(copies[0]);
            }
        }

        [Fact]
        public void A_file_of_a_kind_the_in_tray_does_not_take_or_an_empty_file_is_not_kept()
        {
            using (var file = new OpenCompanyFile())
            {
                // A .txt file is not taken. AddDocument's wait still ends, since the addition does
                // not stay Uploading.
                var inTray = AddDocument(file, "Notes.txt", new byte[] { 1 });
                inTray.AddNewDocument(Path.Combine(file.Folder, "Empty.pdf"), new byte[0]);
                // The two additions are the text file and then the empty PDF. They end as
                // DocumentType and Empty, in that order, and neither is listed.
                WaitFor(() => inTray.DataListAdditions.Count == 2);
                Assert.Equal(new[] { (int)NewDocumentState.DocumentType, (int)NewDocumentState.Empty }, inTray.DataListAdditions.Select(d => (int)d.DocumentState));
                Assert.Empty(inTray.DataList);
                // The folder may not exist at all when nothing was kept, so either no folder or an
                // empty one passes.
                Assert.False(Directory.Exists(InTrayFolder(file)) && Directory.GetFiles(InTrayFolder(file)).Any());
            }
        }

        /// <summary>Chooses the row of the screen's list that matches, once it is listed.</summary>
        internal static void Choose(GenericView view, Func<object, bool> row)
        {
            // Uses the first grid among the view's controls and waits until a matching row is
            // bound, since lists load after the screen opens.
            var grid = ViewFieldsTests.All(view).OfType<DataGridView>().First();
            WaitFor(() => grid.Rows.Cast<DataGridViewRow>().Any(r => row(r.DataBoundItem)));
            // CurrentCell is set to the first visible cell of the row, because WinForms refuses an
            // invisible cell as the current cell.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => row(r.DataBoundItem)).Cells.Cast<DataGridViewCell>().First(c => c.Visible);
        }

        [Fact]
        public void Two_documents_of_the_in_tray_are_linked_one_to_an_existing_payment_and_one_to_an_existing_bill()
        {
            using (var file = NewRecordKindsTests.Start())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Table<Card>().Add(new Card { Id = 90, Type = CardType.Supplier, Name = "Paper Co" });
                var bill = new PurchaseEvent { Id = 90, Uid = Guid.NewGuid(), CardId = 90, PurchaseNumber = "00000090", DateOccurred = DateTime.Today, TotalAmount = 80m };
                database.Table<PurchaseEvent>().Add(bill);
                database.Save();
                // The payment of 55 is recorded after the bill is saved, and it is returned so its
                // UID can be checked against the stored link.
                var payment = LedgerBankingJobsTests.PayRent(file, database.Table<Account>().First(a => a.SubType == SubAccountType.Bank && !a.IsHeader).Id, 55m);
                var names = new[] { "Receipt.pdf", "Bill.pdf" }.Select(n => Path.Combine(file.Folder, n)).ToArray();
                names.ToList().ForEach(n => File.WriteAllBytes(n, new byte[] { 1 }));
                var inTray = ScreenReachTests.FromScreensMenu(file, UIViewType.InTray);
                inTray.AddInTrayDocuments(names);

                // The handler only runs when the spend money link screen opens. That happens
                // later, when Receipt.pdf is chosen and its link button is pressed, after the
                // document has first come back from an unrecorded new spend money.
                OnlineSignInAndFilesTests.WhenShown(file, UIViewType.InTrayLinkToExistingSpendMoney, link =>
                {
                    ((DateTimePicker)ViewFieldsTests.Field(link, "Link Existing Spend Money Filter", "From Date")).Value = DateTime.Today.AddDays(-6);
                    ((DateTimePicker)ViewFieldsTests.Field(link, "Link Existing Spend Money Filter", "To Date")).Value = DateTime.Today;
                    ViewJoinTests.Press(link, "Search");
                    Choose(link, r => ((UIInTrayPaymentSummary)r).Amount == 55m);
                    ViewJoinTests.Press(link, "Link");
                });
                Choose(inTray, d => ((UIDocument)d).Name == "Receipt.pdf");
                // A new payment made with the document and closed unrecorded gives it back.
                ViewJoinTests.Press(inTray, "Create New Spend Money With Attached Document");
                ScreenReachTests.Loaded(inTray);
                ViewJoinTests.View(file, UIViewType.AccountPaySpendMoneyOut).Close();
                Choose(inTray, d => ((UIDocument)d).Name == "Receipt.pdf");
                ViewJoinTests.Press(inTray, "Link To Existing Spend Money");
                // This handler is for the business event link screen, which the press on the bill
                // document's link button opens.
                OnlineSignInAndFilesTests.WhenShown(file, UIViewType.InTrayLinkToExisting, link =>
                {
                    Choose(link, r => ((UIInTrayPurchaseSummary)r).Number == "00000090");
                    ViewJoinTests.Press(link, "Link");
                });
                Choose(inTray, d => ((UIDocument)d).Name == "Bill.pdf");
                ViewJoinTests.Press(inTray, "Link To Existing Business Event");

                file.Reopen();
                database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // Keeps only links made to a business event, pairs each document name with its
                // event UID, and orders them by name so Bill.pdf comes first.
                var links = database.Table<LinkedDocument>().Where(l => l.BusinessEventUid != null).Select(l => (l.Document.Name, l.BusinessEventUid)).OrderBy(l => l.Name);
                Assert.Equal(new[] { ("Bill.pdf", bill.Uid.ToString()), ("Receipt.pdf", payment.UID.ToString()) }, links);
                inTray = ScreenReachTests.FromScreensMenu(file, UIViewType.InTray);
                ScreenReachTests.Loaded(inTray);
                // With both documents linked, the reopened in tray lists nothing.
                Assert.Empty(((InTrayController)inTray.Controller).DataList);
            }
        }

        private static void Reload(LinkExistingBillController link)
        {
            // Subscribes before ResetData so the completion is not missed. It then waits for both
            // the event and a list, because ResetData may leave the old list in place until
            // loading ends.
            var loaded = false;
            link.OnDataListLoadCompleted += (sender, e) => loaded = true;
            link.ResetData();
            WaitFor(() => link.DataList != null && loaded);
        }

        private static IUIContext UIContextFactoryFor(OpenCompanyFile file, Type controller)
        {
            // Builds the context the App layer would give a controller of that type, over the open
            // file's context.
            return VALNEVIK.Huxley.App.UIContextFactory.ForController(file.Context(), controller);
        }
    }
}
