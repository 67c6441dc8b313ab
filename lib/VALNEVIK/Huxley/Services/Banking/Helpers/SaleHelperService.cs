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
    /// The journal lines the paid sale a helper object describes would post: the sale of one
    /// tax-inclusive line to the card, then its payment in full into the account.
    /// </summary>
    public class SaleHelperService : ISaleHelperService
    {
        private readonly CompanyFileDatabase _database;

        public SaleHelperService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IJournalTransaction> PreviewJournal(ISaleHelperObject helperObject)
        {
            var payment = new ReceivePaymentHelperService(_database).PreviewJournal(new HelperPayment(helperObject));
            return new SaleEventService(_database).PreviewEvent(ConvertHelperToEvent(helperObject)).Concat(payment).ToList();
        }

        /// <summary>The sale of one tax-inclusive line to the card that the helper object describes, before its payment.</summary>
        public ISaleEvent ConvertHelperToEvent(ISaleHelperObject helperObject)
        {
            var sale = new SaleEvent { CardId = helperObject.CardId, DateOccurred = helperObject.DateOccurred.Date, Memo = helperObject.Memo, CategoryId = helperObject.CategoryId, IsTaxInclusive = true };
            sale.Lines.Add(new SaleLine { AccountId = helperObject.LineAccountId, Amount = helperObject.EventAmount, TaxCodeId = helperObject.TaxCodeId, JobId = helperObject.JobId, Description = helperObject.Memo });
            return sale;
        }

        /// <summary>The rules of the sale the helper object describes.</summary>
        public IEnumerable<IValidationResult> Validate(object businessObject, IEnumerable<string> propertyNames)
        {
            return ((IValidator)new SaleEventService(_database)).Validate(ConvertHelperToEvent((ISaleHelperObject)businessObject), propertyNames);
        }
    }
}
