/*
 * Contract for the record journal screen: containers for a stored, an action's, a reversing or a
 * new journal. It also links and unlinks documents, reads a document's metadata and returns counts
 * by business event uid.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IRecordJournalContext : IUIContext, IUIContainerProcessContext
    {
        int? UpdatedId { get; }
        IRecordJournalContainer GetContainerObject(int journalId);
        IRecordJournalContainer GetContainerObjectByActionId(int actionId);
        IRecordJournalContainer GetReversalContainerObject(int journalId);
        IRecordJournalContainer GetNewContainerObject();
        IConveyLinkedDocumentsContainer GetLinkedDocuments(IRecordJournalContainer container);
        void LinkDocument(ILinkedDocument toLink);
        /// <summary>
        /// Unlinking returns strings, while linking returns nothing.
        /// </summary>
        IEnumerable<string> UnlinkDocument(ILinkedDocument toUnlink);
        IDocument GetDocumentMetadata(string documentId);
        IDictionary<string, int> GetCount(string businessEventUid);
    }
}
