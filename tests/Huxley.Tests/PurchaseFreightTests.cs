/*
 * Drives a purchase bill through the user interface of a new company file and checks how freight
 * is handled. A supplier card and a bought item are made first, because the bill needs both. The
 * bill uses the item layout, takes one line of four units at 55 plus 22 freight, and is recorded.
 * After reopening, the stored purchase event and the bill reopened from the purchases register
 * must show the same totals.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using Xunit;
using static Huxley.Tests.FindAndAgedOpenTests;
using static Huxley.Tests.PurchasesInventoryTests;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>Freight on a bill of the item layout, by clicks on a file made by New Company File, read back after reopening.</summary>
    [Collection("Company file")]
    public class PurchaseFreightTests
    {
        [Fact]
        public void A_bill_with_freight_takes_the_suppliers_freight_tax_code_and_reopens_as_stored()
        {
            // The using block disposes the new file when the test ends, so each test works on a
            // file of its own.
            using (var file = NewRecordKindsTests.Start())
            {
                NewCard(file, "Supplier", "Dockside Supplies");
                NewRecordKindsTests.Click(file, "ItemList");
                Press(View(file, UIViewType.ItemList), "New");
                var item = View(file, UIViewType.InventoryItem);
                ViewFieldsTests.Field(item, null, "Item Number").Text = "OAK1";
                ViewFieldsTests.Field(item, null, "Item Name").Text = "Oak board";
                ((System.Windows.Forms.CheckBox)ViewFieldsTests.Field(item, null, "Is Bought")).Checked = true;
                Pick(item, "Expense Account", "Office Supplies");
                Press(item, "Record");
                NewRecordKindsTests.Click(file, "PurchaseBill");
                var bill = NewRecordKindsTests.Loaded(file, UIViewType.PurchaseBillView);
                Pick(bill, "Card", "Dockside Supplies");
                Pick(bill, "Enter Purchases Layout Type", "Item");
                // The freight tax code is checked as soon as the card and layout are picked,
                // before any line or freight amount exists, so the value comes from those two
                // choices alone.
                Assert.StartsWith("GST", ViewFieldsTests.Field(bill, null, "Freight Tax Code").Text);
                Press(bill, "Add Line");
                Choose(Grid(bill).Rows[0].Cells["Item"], "Oak board");
                Choose(Grid(bill).Rows[0].Cells["TaxCode"], "Goods and services tax");
                Type(Grid(bill), 0, "UnitCount", "4");
                Type(Grid(bill), 0, "UnitAmount", "55");
                // Four units at 55 come to 220; with 22 freight the stored total is expected to be
                // 242, of which 22 is tax.
                ViewFieldsTests.Field(bill, null, "Freight").Text = "22";
                Press(bill, "Record");

                file.Reopen();
                // Single fails the test if recording the bill left no purchase event or more than
                // one.
                var stored = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<PurchaseEvent>().Single();
                Assert.Equal((242m, 22m), (stored.TotalAmount, stored.TaxTotal));
                var register = FromCommandCentre(file, CommandCentreTabType.Purchases, UIViewType.PurchaseRegister);
                SalesPurchasesReachTests.Choose<IUIPurchaseRegister>(register, r => r.Id == stored.Id);
                Press(register, "Open");
                var reopened = NewRecordKindsTests.Loaded(file, UIViewType.PurchaseBillView);
                // Reopening from the register must show Subtotal 242, Freight 22, Tax Total 22 and
                // Balance Due 242 as field text.
                Assert.Equal(new[] { "242", "22", "22", "242" }, new[] { "Subtotal", "Freight", "Tax Total", "Balance Due" }.Select(n => ViewFieldsTests.Field(reopened, null, n).Text));
            }
        }
    }
}
