/*
 * Gives cash receipt events the event, deletion and validation contracts. It adds the next event
 * id, a blank receipt line, and a yes-or-no check on whether a given receipt may be deleted
 * financially.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntCashReceiptEventService : IEventService<ICashReceiptEvent>, IDeletingService, IValidator
    {
        string GetNextEventId();
        ICashReceiptEventLineBase GetNewLine();
        bool IsFinanciallyDeletable(ICashReceiptEvent businessEvent);
    }
}
