using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.RecordJournal;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class TaxInformationTests
    {
        private const int Bank = 1, Sales = 2, Collected = 3, Paid = 4, Gst = 1, Untracked = 2;

        private static void Setup(OpenCompanyFile file)
        {
            var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
            database.Table<Account>().Add(new Account { Id = Bank, AccountType = AccountType.Asset, AccountNumber = "1110", Name = "Cheque Account" });
            database.Table<Account>().Add(new Account { Id = Sales, AccountType = AccountType.Revenue, AccountNumber = "4100", Name = "Sales" });
            database.Table<Account>().Add(new Account { Id = Collected, AccountType = AccountType.Liability, AccountNumber = "2310", Name = "GST Collected" });
            database.Table<Account>().Add(new Account { Id = Paid, AccountType = AccountType.Asset, AccountNumber = "2330", Name = "GST Paid" });
            database.Table<TaxCode>().Add(new TaxCode { Id = Gst, Code = "GST", Description = "Goods and services tax", Rate = 10m, CodeType = TaxCodeType.GoodsAndServicesTax, CollectedAccountId = Collected, PaidAccountId = Paid });
            database.Table<TaxCode>().Add(new TaxCode { Id = Untracked, Code = "UNT", Description = "Tax without accounts", Rate = 5m, CodeType = TaxCodeType.GoodsAndServicesTax });
            database.Save();
        }

        private static Account Stored(OpenCompanyFile file, int id) =>
            ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Account>().Single(a => a.Id == id);

        private static RecordJournalController NewJournal(OpenCompanyFile file, bool taxInclusive)
        {
            var journal = file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(null, null, EditMode.New));
            journal.DataRecord.IsTaxInclusive = taxInclusive;
            return journal;
        }

        /// <summary>Closes the open screens but the journal, so the next screen of a type opens anew.</summary>
        private static void CloseOthers(OpenCompanyFile file, RecordJournalController journal = null)
        {
            file.Presenter.HideConfirmationMessageOnOpenWindows();
            file.Presenter.CloseAllFormsExcept(journal == null ? new Form[0] : new[] { (Form)file.Presenter.GetOpenFormOfType(UIViewType.RecordJournal) });
        }

        private static void Line(UIGeneralAccountingEvent journal, int accountId, decimal amount, bool credit, int? taxCodeId = null)
        {
            var line = (UIGeneralAccountingEventLine)journal.Lines.AddNew();
            line.AccountId = accountId;
            line.Amount = amount;
            line.IsCredit = credit;
            line.TaxCodeId = taxCodeId;
        }

        [Fact]
        public void A_recorded_journal_shows_its_tax_by_tax_code()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var journal = NewJournal(file, true);
                Line(journal.DataRecord, Bank, 330m, false);
                Line(journal.DataRecord, Sales, 110m, true, Gst);
                Line(journal.DataRecord, Sales, 220m, true, Gst);
                journal.SaveChanges(new[] { journal.DataRecord });
                var id = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<GeneralJournal>().Single().Id;

                file.Reopen();
                file.Window.Show();
                file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(null, id, EditMode.Edit));
                var view = (VALNEVIK.Huxley.App.Views.GenericView)file.Presenter.GetOpenFormOfType(UIViewType.RecordJournal);
                view.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == "Tax").PerformClick();
                var info = (TaxInformationController)((VALNEVIK.Huxley.App.Views.GenericView)file.Presenter.GetOpenFormOfType(UIViewType.TaxInformation)).Controller;
                var gst = Assert.Single(info.DataList);
                Assert.Equal("GST", gst.Code);
                Assert.Equal(300m, gst.TaxableAmount);
                Assert.Equal(30m, gst.TaxAmount);
                Assert.Equal(30m, info.TaxTotal);
                Assert.False(info.IsDisplayOnly);
                Assert.Equal(300m, Stored(file, Sales).CurrentBalance);
                Assert.Equal(30m, Stored(file, Collected).CurrentBalance);
            }
        }

        [Fact]
        public void A_tax_total_changed_by_hand_is_spread_over_the_lines_and_posted_unless_the_screen_is_display_only()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var journal = NewJournal(file, true);
                Line(journal.DataRecord, Bank, 330m, false);
                Line(journal.DataRecord, Sales, 110m, true, Gst);
                Line(journal.DataRecord, Sales, 220m, true, Gst);

                var shown = file.Open<TaxInformationController>(UIViewType.TaxInformation, new EntityInfo(null, null, EditMode.None, journal.DataRecord));
                shown.DataList[0].TaxAmount = 40m;
                shown.ApplyNewTaxRates();
                Assert.Equal(new decimal?[] { null, null, null }, journal.DataRecord.Lines.Select(l => l.BusinessObject.TaxAmount));
                CloseOthers(file, journal);

                var edited = file.Open<TaxInformationController>(UIViewType.TaxInformation, new EntityInfo(null, null, EditMode.None, journal.DataRecord, false));
                edited.DataList[0].TaxAmount = 30.01m;
                edited.ApplyNewTaxRates();
                Assert.Equal(new decimal?[] { null, 10.00m, 20.01m }, journal.DataRecord.Lines.Select(l => l.BusinessObject.TaxAmount));
                journal.SaveChanges(new[] { journal.DataRecord });
                Assert.Equal(30.01m, Stored(file, Collected).CurrentBalance);
                Assert.Equal(299.99m, Stored(file, Sales).CurrentBalance);

                edited.Recalculate();
                Assert.Equal(30m, edited.TaxTotal);
            }
        }

        [Fact]
        public void Tax_is_added_to_an_exclusive_journal_before_it_must_balance_and_a_code_without_a_tax_account_is_refused()
        {
            using (var file = new OpenCompanyFile())
            {
                Setup(file);
                var unbalanced = NewJournal(file, false);
                Line(unbalanced.DataRecord, Bank, 100m, false, Gst);
                Line(unbalanced.DataRecord, Sales, 100m, true);
                Assert.ThrowsAny<Exception>(() => unbalanced.SaveChanges(new[] { unbalanced.DataRecord }));
                CloseOthers(file);

                var untracked = NewJournal(file, true);
                Line(untracked.DataRecord, Bank, 105m, false);
                Line(untracked.DataRecord, Sales, 105m, true, Untracked);
                Assert.ThrowsAny<Exception>(() => untracked.SaveChanges(new[] { untracked.DataRecord }));
                CloseOthers(file);
                Assert.Empty(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<GeneralJournal>());

                var purchase = NewJournal(file, false);
                Line(purchase.DataRecord, Sales, 100m, false, Gst);
                Line(purchase.DataRecord, Bank, 110m, true);
                purchase.SaveChanges(new[] { purchase.DataRecord });
                Assert.Equal(10m, Stored(file, Paid).CurrentBalance);
                Assert.Equal(-110m, Stored(file, Bank).CurrentBalance);
            }
        }
    }
}
