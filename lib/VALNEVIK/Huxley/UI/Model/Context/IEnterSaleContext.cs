/*
 * Declares the enter sale screen's context. It builds containers for invoices, orders and quotes
 * by id, from templates, or new from reset parameters. It also gives the kept container, takes a
 * customer's defaults, and exposes details of the last save. Linked documents can be read, linked,
 * unlinked and copied from an order to its invoice.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IEnterSaleContext : IUIContext, IUIContainerProcessContext
    {
        /// <summary>Whether the screen enters a quote, an order or an invoice.</summary>
        EnterSalesFormType SaleFormType { get; set; }
        /// <summary>
        /// With inReversalMode set, the stored invoice is opened as its reversal.
        /// </summary>
        ISaleEventContainer GetSaleEventContainerById(int saleEventId, bool inReversalMode);
        ISaleEventContainer GetSaleEventContainerFromTemplateByActionId(int actionId);
        /// <summary>
        /// The reset parameters decide how a new invoice container is prepared.
        /// </summary>
        ISaleEventContainer GetCompositeObjectNewSaleEventContainer(ISaleEventResetParameters parameters);
        /// <summary>
        /// The same id-based call loads a template when isTemplate is set, and actionId is passed
        /// with it.
        /// </summary>
        ISaleOrderContainer GetSaleOrderContainerById(int saleOrderId, bool isTemplate, int actionId);
        ISaleOrderContainer GetCompositeObjectNewSaleOrderContainer(ISaleOrderResetParameters parameters);
        ISaleQuoteContainer GetSaleQuoteContainerByid(int saleQuoteId, bool isTemplate, int actionId);
        ISaleQuoteContainer GetCompositeObjectNewSaleQuoteContainer(ISaleQuoteResetParameters parameters);
        ISaleContainer GetContainerObject();
        /// <summary>Takes the defaults of the customer chosen into the sale being entered.</summary>
        void UpdateContext(int cardId);
        /// <summary>
        /// The Saved members expose the card, id, uid and event id of the last saved sale to the
        /// screen.
        /// </summary>
        bool SaveWithReset { get; set; }
        int SavedCardId { get; set; }
        int SavedSaleId { get; }
        Guid SavedSaleUId { get; }
        string SavedEventId { get; }
        /// <summary>The location stock is sold from when none is chosen: the primary location.</summary>
        int? GetDefaultLocationId();
        void ResetCachedObjects();
        /// <summary>
        /// A lookup that refreshes before reading, for when the cached one may be out of date.
        /// </summary>
        bool TryGetLookupObjectWithRefresh<T>(int id, out T value) where T : class, ILookupKey;
        IConveyLinkedDocumentsContainer GetLinkedDocument(int saleId);
        void LinkDocument(ILinkedDocument toLink);
        /// <summary>
        /// Returns strings about the document unlinked.
        /// </summary>
        IEnumerable<string> UnlinkDocument(ILinkedDocument toUnlink);
        IDocument GetDocumentMetadata(string documentId);
        /// <summary>
        /// The lifecycle uid is passed with the order and invoice uids, and the copied documents
        /// are returned.
        /// </summary>
        IDocument[] CopyLinkedDocumentsFromOrderToInvoice(Guid orderUid, Guid invoiceUid, Guid lifecycleUid);
    }
}
