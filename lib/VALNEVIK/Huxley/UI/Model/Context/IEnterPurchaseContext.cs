using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IEnterPurchaseContext : IUIContext, IUIContainerProcessContext
    {
        /// <summary>Whether the screen enters a quote, an order, a bill or items received.</summary>
        EnterPurchasesFormType FormType { get; set; }
        IPurchaseContainer GetContainerObject();
        IPurchaseBillContainer GetPurchaseBillContainerById(int purchaseEventId);
        IPurchaseBillContainer GetPurchaseBillContainerById(int purchaseEventId, bool inReversalMode, bool isTemplate, int actionId = 0);
        /// <summary>True only when the screen runs under a test harness that asks for it.</summary>
        bool IsATest { get; }
        IUICompanyPreferences HuxleyCompanyPreferences { get; }
        /// <summary>The records of a kind kept in the company file, by id.</summary>
        IDictionary<int, T> GetCachedItemMap<T>() where T : class;
        IPurchaseBillContainer GetCompositeObjectNewPurchaseBillContainer(IPurchaseEventResetParameters parameters);
        IPurchaseOrderContainer GetPurchaseOrderContainerById(int purchaseOrderId, bool isTemplate, int actionId);
        IPurchaseOrderContainer GetCompositeObjectNewPurchaseOrderContainer(IPurchaseOrderResetParameters parameters);
        /// <summary>The order of that id as its items received so far show it.</summary>
        IReceiveItemsContainer GetReceiveItemsContainerById(object purchaseOrderId);
        /// <summary>A new receipt of the items still to come on the order the parameters name.</summary>
        IReceiveItemsContainer GetCompositeObjectNewReceiveItemsContainer(IReceiveItemsResetParameters parameters);
        IPurchaseQuoteContainer GetPurchaseQuoteContainerById(int purchaseQuoteId, bool isTemplate, int actionId);
        IPurchaseQuoteContainer GetCompositeObjectNewPurchaseQuoteContainer(IPurchaseQuoteResetParameters parameters);
        /// <summary>Takes the supplier chosen (their details and currency) into the purchase being entered.</summary>
        void UpdateContainerWithSelectedCardInfo(int cardId);
        bool SaveWithReset { get; set; }
        int SavedId { get; }
        int SavedCardId { get; }
        Guid SavedPurchaseUid { get; }
        string SavedEventId { get; }
        /// <summary>The location stock is bought into when none is chosen: the primary location.</summary>
        int? GetDefaultLocationId();
        IConveyLinkedDocumentsContainer GetLinkedDocuments(IPurchaseBillContainer container);
        void LinkDocument(ILinkedDocument toLink);
        IEnumerable<string> UnlinkDocument(ILinkedDocument toUnlink);
        IDocument GetDocumentMetadata(string documentId);
    }
}
