using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.Banking.Helpers
{
    /// <summary>
    /// The journal lines the paid purchase a helper object describes would post: the bill of one
    /// tax-inclusive line from the card, then its payment in full out of the account.
    /// </summary>
    public class PurchaseHelperService : IPurchaseHelperService
    {
        private readonly CompanyFileDatabase _database;

        public PurchaseHelperService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IJournalTransaction> PreviewJournal(IPurchaseHelperObject helperObject)
        {
            var payment = new PayBillHelperService(_database).PreviewJournal(new HelperPayment(helperObject));
            return new PurchaseEventService(_database).PreviewEvent(ConvertHelperToEvent(helperObject)).Concat(payment).ToList();
        }

        /// <summary>The bill of one tax-inclusive line from the card that the helper object describes, before its payment.</summary>
        public IPurchaseEvent ConvertHelperToEvent(IPurchaseHelperObject helperObject)
        {
            var bill = new PurchaseEvent { CardId = helperObject.CardId, DateOccurred = helperObject.DateOccurred.Date, Memo = helperObject.Memo, IsTaxInclusive = true };
            bill.Lines.Add(new PurchaseLine { AccountId = helperObject.LineAccountId, Amount = helperObject.EventAmount, TaxCodeId = helperObject.TaxCodeId, JobId = helperObject.JobId, Description = helperObject.Memo });
            return bill;
        }

        /// <summary>The rules of the bill the helper object describes.</summary>
        public IEnumerable<IValidationResult> Validate(object businessObject, IEnumerable<string> propertyNames)
        {
            return ((IValidator)new PurchaseEventService(_database)).Validate(ConvertHelperToEvent((IPurchaseHelperObject)businessObject), propertyNames);
        }
    }
}
