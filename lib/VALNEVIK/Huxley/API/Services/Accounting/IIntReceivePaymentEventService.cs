using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntReceivePaymentEventService : IEventService<IReceivePaymentEvent>, IReceivePaymentEventService
    {
        string GetNextEventId();
        new IReceivePaymentEvent GetNewItem();
        /// <summary>Whether the payment paid a deposit on an order that has since been made an invoice.</summary>
        bool IsLinkedToConvertedDeposit(IReceivePaymentEvent payment);
        /// <summary>The merchant fees paid out of the given payments.</summary>
        IEnumerable<IMerchantFeePayment> GetCashPaymentEventsByPaymentIds(IEnumerable<int> paymentIds);
    }
}
