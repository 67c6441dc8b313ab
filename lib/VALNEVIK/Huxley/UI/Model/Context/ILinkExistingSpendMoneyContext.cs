/*
 * Declares a filtered lookup of payment events and the linking of a document to one.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ILinkExistingSpendMoneyContext : IUIContext
    {
        PaymentEventsContainer GetPaymentEvents(IGetPaymentEventsFilter filter);
        bool LinkDocument(ILinkedDocument linkedDocument);
    }
}
