/*
 * Previews a customer payment's journal. It builds an in-memory receive payment event with one
 * line against the default accounts receivable account and hands it to ReceivePaymentEventService,
 * which produces the lines.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.Banking.Helpers
{
    /// <summary>The journal lines the customer payment a helper object describes would post: its amount into its account, off the receivables.</summary>
    public class ReceivePaymentHelperService : IReceivePaymentHelperService
    {
        private readonly CompanyFileDatabase _database;

        public ReceivePaymentHelperService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IJournalTransaction> PreviewJournal(IReceivePaymentHelperObject helperObject)
        {
            // This is null when no accounts receivable default is set, and the line is then built
            // with a null account.
            var receivables = _database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.AccountsReceivable)?.AccountId;
            var payment = new ReceivePaymentEvent { AccountId = helperObject.EventAccountId, CardId = helperObject.CardId, DateOccurred = helperObject.DateOccurred, EventId = helperObject.EventId, Memo = helperObject.Memo };
            // The event and its line both get the full amount, so the whole payment is applied
            // against receivables.
            payment.Amount.Value = helperObject.EventAmount;
            var line = new ReceivePaymentToSaleEventLine { AccountId = receivables };
            line.Amount.Value = helperObject.EventAmount;
            payment.Lines.Add(line);
            // The event service is given this service's database.
            return new ReceivePaymentEventService(_database).PreviewEvent(payment);
        }
    }
}
