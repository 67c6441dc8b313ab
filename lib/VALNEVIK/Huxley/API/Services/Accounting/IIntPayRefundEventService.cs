/*
 * Gives paid refunds the event, deletion and validation contracts. It adds blank lines, two
 * numbering series, batch updates of many refunds by id, and a lookup of the merchant fee payments
 * behind a set of refunds.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Events;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntPayRefundEventService : IEventService<IPayRefundEvent>, IDeletingService, IValidator
    {
        IPayRefundEventLine GetNewLine();
        /// <summary>
        /// Unlike the other numbering calls here, the next id is asked for per account, so two
        /// accounts can be at different points in the series.
        /// </summary>
        string GetNextEventId(int accountId);
        string GetNextReversalEventId();
        /// <summary>
        /// Takes refund ids and event ids as two parallel arrays; it marks those refunds as having
        /// their cheques printed.
        /// </summary>
        void UpdateChequeAlreadyPrinted(int[] ids, string[] eventIds);
        /// <summary>
        /// Applies one document action to every refund id in the array.
        /// </summary>
        void UpdateDocumentAction(int[] ids, DocumentAction documentAction);
        IEnumerable<IMerchantFeePayment> GetCashPaymentEventsByRefundIds(IEnumerable<int> refundIds);
    }
}
