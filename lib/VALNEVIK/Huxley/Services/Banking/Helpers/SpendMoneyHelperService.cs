using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Core;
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
            return new CashPaymentEventService(_database).PreviewEvent(ConvertHelperToEvent(helperObject));
        }

        /// <summary>The transaction the helper object describes: its amount on its account, one tax-inclusive line on the line account.</summary>
        public ICashPaymentEvent ConvertHelperToEvent(ISpendMoneyHelperObject helperObject)
        {
            var transaction = new CashPayment
            {
                AccountId = helperObject.EventAccountId,
                DateOccurred = helperObject.DateOccurred.Date,
                Memo = helperObject.Memo,
                CardId = helperObject.CardId,
                CategoryId = helperObject.CategoryId,
                EventId = helperObject.EventId,
                StatementText = helperObject.Text01,
                IsTaxInclusive = true,
                PaidAmount = helperObject.EventAmount
            };
            if (helperObject.LineAccountId > 0)
            {
                transaction.Lines.Add(new CashPaymentLine { AccountId = helperObject.LineAccountId, JobId = helperObject.JobId, TaxCodeId = helperObject.TaxCodeId, Amount = helperObject.EventAmount });
            }
            return transaction;
        }

        /// <summary>The helper object of a recorded transaction: its first line's account, job and tax code.</summary>
        public ISpendMoneyHelperObject ConvertEventToHelper(ICashPaymentEvent businessEvent)
        {
            var line = businessEvent.Lines.OfType<CashPaymentLine>().FirstOrDefault();
            return new SpendMoneyHelperObject
            {
                EventAccountId = businessEvent.AccountId ?? 0,
                DateOccurred = businessEvent.DateOccurred,
                Memo = businessEvent.Memo,
                CardId = businessEvent.CardId,
                CategoryId = businessEvent.CategoryId,
                EventId = businessEvent.EventId,
                Text01 = businessEvent.StatementText,
                EventAmount = businessEvent.PaidAmount,
                LineAccountId = line?.AccountId ?? 0,
                JobId = line?.JobId,
                TaxCodeId = line?.TaxCodeId
            };
        }

        /// <summary>The rules of the transaction the helper object describes.</summary>
        public IEnumerable<IValidationResult> Validate(object businessObject, IEnumerable<string> propertyNames)
        {
            return ((IValidator)new CashPaymentEventService(_database)).Validate(ConvertHelperToEvent((ISpendMoneyHelperObject)businessObject), propertyNames);
        }
    }
}
