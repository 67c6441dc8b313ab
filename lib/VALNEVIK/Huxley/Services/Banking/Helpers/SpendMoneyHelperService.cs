using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.Banking.Helpers
{
    /// <summary>The journal lines the spend money transaction a helper object describes would post: its amount on its account, one tax-inclusive line on the line account.</summary>
    public class SpendMoneyHelperService : ISpendMoneyHelperService
    {
        private readonly CompanyFileDatabase _database;

        public SpendMoneyHelperService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IJournalTransaction> PreviewJournal(ISpendMoneyHelperObject helperObject)
        {
            var transaction = new CashPayment
            {
                AccountId = helperObject.EventAccountId,
                DateOccurred = helperObject.DateOccurred,
                Memo = helperObject.Memo,
                CardId = helperObject.CardId,
                CategoryId = helperObject.CategoryId,
                EventId = helperObject.EventId,
                IsTaxInclusive = true,
                PaidAmount = helperObject.EventAmount
            };
            if (helperObject.LineAccountId > 0)
            {
                transaction.Lines.Add(new CashPaymentLine { AccountId = helperObject.LineAccountId, JobId = helperObject.JobId, TaxCodeId = helperObject.TaxCodeId, Amount = helperObject.EventAmount });
            }
            return new CashPaymentEventService(_database).PreviewEvent(transaction);
        }
    }
}
