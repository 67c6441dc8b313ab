using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntCashPaymentEventService : IEventService<ICashPaymentEvent>, IDeletingService, IValidator
    {
        string GetNextEventId();
        string GetNextEventId(int accountId);
        void UpdateChequeAlreadyPrinted(int[] ids, string[] eventIds);
        void UpdateDocumentAction(int[] ids, DocumentAction documentAction);
        ICashPaymentEventLineBase GetNewLine();
    }
}
