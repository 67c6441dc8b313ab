using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Attachments;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class OnlineFilesAndAttachmentsTests
    {
        private static void WaitFor(Func<bool> done)
        {
            for (var i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>The attachments of a sale, as the sale's attachments screen opens them.</summary>
        private static AttachmentsController OpenAttachments(OpenCompanyFile file, string saleUid)
        {
            var controller = new AttachmentsController();
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(AttachmentsController)), new EntityInfo(null, null, EditMode.Edit, "saleUid", saleUid));
            foreach (NewDocumentState state in Enum.GetValues(typeof(NewDocumentState)))
            {
                controller.DocumentStateImages[state] = new Bitmap(1, 1);
            }
            var loaded = false;
            controller.OnDataListLoadCompleted += (sender, e) => loaded = true;
            Assert.NotNull(controller.DataList);
            WaitFor(() => loaded);
            return controller;
        }

        [Fact]
        public void A_file_attached_to_a_sale_is_kept_beside_the_company_file_and_listed_with_that_sale_only()
        {
            using (var file = new OpenCompanyFile())
            {
                var sale = Guid.NewGuid().ToString();
                var attachments = OpenAttachments(file, sale);
                attachments.AddNewDocument(Path.Combine(file.Folder, "Receipt.pdf"), new byte[] { 1, 2, 3 });
                WaitFor(() => attachments.AttachmentsToUpload.Count == 0);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(file.Folder, "Company Attachments", "Receipt.pdf")));

                file.Reopen();
                attachments = OpenAttachments(file, sale);
                var document = attachments.DataList.Single();
                Assert.Equal("Receipt.pdf", document.FileName);
                Assert.Empty(OpenAttachments(file, Guid.NewGuid().ToString()).DataList);

                attachments.DeleteDocument(document.DocumentId);
                Assert.Empty(attachments.DataList);
                Assert.False(File.Exists(Path.Combine(file.Folder, "Company Attachments", "Receipt.pdf")));
            }
        }

        [Fact]
        public void A_file_that_is_empty_too_large_or_of_another_kind_is_not_attached()
        {
            using (var file = new OpenCompanyFile())
            {
                var attachments = OpenAttachments(file, Guid.NewGuid().ToString());
                attachments.AddNewDocument("Empty.pdf", new byte[0]);
                attachments.AddNewDocument("Large.pdf", new byte[10485761]);
                attachments.AddNewDocument("Letter.docx", new byte[] { 1 });
                WaitFor(() => false);
                Assert.Equal(new[] { NewDocumentState.EmptyFile, NewDocumentState.FileExceedsMaxSize, NewDocumentState.InvalidFileType },
                    attachments.AttachmentsToUpload.Select(d => d.DocumentState).ToArray());
                Assert.False(Directory.Exists(Path.Combine(file.Folder, "Company Attachments")));
            }
        }
    }
}
