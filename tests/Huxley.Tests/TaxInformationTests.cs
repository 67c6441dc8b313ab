using System;
using System.Linq;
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
                var recorded = file.Open<RecordJournalController>(UIViewType.RecordJournal, new EntityInfo(null, id, EditMode.Edit));
                var info = file.Open<TaxInformationController>(UIViewType.TaxInformation, new EntityInfo(null, null, EditMode.None, recorded.DataRecord));
                var gst = Assert.Single(info.DataList);
                Assert.Equal("GST", gst.Code);
                Assert.Equal(300m, gst.TaxableAmount);
                Assert.Equal(30m, gst.TaxAmount);
                Assert.Equal(30m, info.TaxTotal);
                Assert.True(info.IsDisplayOnly);
                Assert.Equal(300m, Stored(file, Sales).CurrentBalance);
                Assert.Equal(30m, Stored(file, Collected).CurrentBalance);
            }
        }
    }
}
