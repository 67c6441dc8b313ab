using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.InTray;
using Xunit;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Purchases and inventory jobs (issue 36) run from the program's screens and buttons on a new company file, read back after reopening.</summary>
    [Collection("Company file")]
    public class PurchasesInventoryTests
    {
        private static IEnumerable<Control> Descendants(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        private static OpenCompanyFile Start()
        {
            var file = new OpenCompanyFile();
            file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
            file.Window.Show();
            return file;
        }

        [Fact]
        public void The_in_tray_tile_counts_the_documents_added_to_the_in_tray()
        {
            using (var file = Start())
            {
                var receipt = Path.Combine(file.Folder, "Receipt.pdf");
                var scan = Path.Combine(file.Folder, "Scan.png");
                File.WriteAllBytes(receipt, new byte[] { 1, 2, 3 });
                File.WriteAllBytes(scan, new byte[] { 4 });
                var inTray = ScreenReachTests.FromScreensMenu(file, UIViewType.InTray);
                inTray.AddInTrayDocuments(receipt, scan);
                WaitFor(() => ((InTrayController)inTray.Controller).DataListAdditions.Count == 0);

                file.Reopen();
                file.Window.ShowCommandCentre();
                var tile = Descendants(View(file, UIViewType.CommandCentre)).OfType<Label>().Single(l => l.Text.StartsWith("In Tray documents"));
                WaitFor(() => !tile.Text.EndsWith("..."));
                Assert.Equal("In Tray documents: 2", tile.Text);
            }
        }
    }
}
