/*
 * Contract for the spend money screen. It gives containers for the current, a stored, an action's,
 * a reversing or a new cash payment, the new one also from an account id or a spend money helper
 * object. It also covers document linking, metadata and counts by business event uid.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ISpendMoneyContext : IUIContext, IUIContainerProcessContext
    {
        bool SaveWithReset { get; set; }
        bool IgnoreExtraCardInfoChanges { get; set; }
        ISpendMoneyContainer GetContainerObject();
        ISpendMoneyContainer GetContainerObject(int cashPaymentId);
        /// <summary>
        /// GetContainerObject(int), GetContainerObjectById and GetSpendMoneyContainerById all take
        /// a cash payment id; this contract does not set them apart.
        /// </summary>
        ISpendMoneyContainer GetContainerObjectById(int cashPaymentId);
        ISpendMoneyContainer GetSpendMoneyContainerById(int cashPaymentId);
        ISpendMoneyContainer GetContainerObjectByActionId(int actionId);
        ISpendMoneyContainer GetReversalContainerObject(int cashPaymentId);
        ISpendMoneyContainer GetNewContainerObject();
        ISpendMoneyContainer GetNewContainerObject(int accountId);
        ISpendMoneyContainer GetNewContainerObjectBySpendMoneyHelper(ISpendMoneyHelperObject helperObject);
        IConveyLinkedDocumentsContainer GetLinkedDocuments(ISpendMoneyContainer container);
        void LinkDocument(ILinkedDocument toLink);
        IEnumerable<string> UnlinkDocument(ILinkedDocument toUnlink);
        IDocument GetDocumentMetadata(string documentId);
        IDictionary<string, int> GetCount(string businessEventUid);
    }
}
