/*
 * Declares a filtered lookup of purchase events and the linking of a document to one.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ILinkExistingBillContext : IUIContext
    {
        PurchaseEventsContainer GetPurchaseEvents(IGetPurchaseEventsFilter filter);
        bool LinkDocument(ILinkedDocument linkedDocument);
    }
}
