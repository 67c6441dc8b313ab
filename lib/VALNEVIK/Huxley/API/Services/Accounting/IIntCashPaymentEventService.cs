using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntCashPaymentEventService : IEventService<ICashPaymentEvent>, IDeletingService, IValidator
    {
        string GetNextEventId();
        /// <summary>Marks the payment's line as charged on to the customer of its job, or, when it is, as not.</summary>
        void ReimburseExpenses(int cashPaymentEventId, int lineId);
        string GetNextEventId(int accountId);
        void UpdateChequeAlreadyPrinted(int[] ids, string[] eventIds);
        void UpdateDocumentAction(int[] ids, DocumentAction documentAction);
        ICashPaymentEventLineBase GetNewLine();
        ICashPaymentEventElectronicPaymentFromPayBillLine GetNewElectronicPaymentFromPayBillLine();
        ICashPaymentEventElectronicPaymentFromEmployeePaymentLine GetNewElectronicPaymentFromEmployeePaymentLine();
        ICashPaymentEventElectronicPaymentFromPayLiabilityLine GetNewElectronicPaymentFromPayLiabilityLine();
        ICashPaymentEventElectronicPaymentFromCashPaymentLine GetNewElectronicPaymentFromCashPaymentLine();
        /// <summary>The next number of an electronic payment (EP000001 and on).</summary>
        string GetNextElectronicPaymentEventId();
    }
}
