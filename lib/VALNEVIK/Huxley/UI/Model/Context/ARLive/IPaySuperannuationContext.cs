/*
 * Defines the pay superannuation screen's operations: new, current or per-event containers, the
 * batch payment, a recap journal, authorising payment and batch validation errors.
 * TryGetLookupObjectWithRefresh follows the try pattern and returns the value through its out
 * parameter.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public interface IPaySuperannuationContext : IUIContext, IUIContainerProcessContext
    {
        IPaySuperannuationContainer GetNewContainerObject();
        IPaySuperannuationContainer GetContainerObject();
        IPaySuperannuationContainer GetContainerObject(int paySuperannuationEventId);
        IPaySuperBatchPayment BatchPayment { get; }
        IJournalTransaction RecapJournalTransaction(IPaySuperannuationContainer container);
        void AuthorisePayment();
        void GetBatchValidationError(IGetBatchValidationContainer container);
        bool TryGetLookupObjectWithRefresh<T>(int id, out T value) where T : class, ILookupKey;
    }
}
