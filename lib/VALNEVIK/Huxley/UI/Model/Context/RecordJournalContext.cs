/*
 * Loads and saves general journals for the record journal screen, and keeps their linked
 * documents. Loaders build containers from a stored journal, its reversal, a blank journal, or a
 * recurring template together with its create from template action row. ProcessContainerObject
 * works on a fresh container filled by SetContainerContents handlers. It either posts the journal
 * or, in edit template mode, only rewrites the template. Linked documents are rows in the company
 * file, matched to a journal by its UID string, and each change is saved at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.Utilities.Eventing;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The record journal screen's session: loads journals, reversals and journals from recurring
    /// templates, saves the journal the screen puts in the container, and keeps the documents
    /// linked to journals in the company file.
    /// </summary>
    public class RecordJournalContext : UIContext, IRecordJournalContext
    {
        public RecordJournalContext(IUIContext context) : base(context)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        /// <summary>The id of the journal saved last.</summary>
        public int? UpdatedId { get; private set; }

        /// <summary>
        /// Both service properties call CreateService on every read.
        /// </summary>
        private IGeneralAccountingService Journals => CreateService<IGeneralAccountingService>();

        private IGeneralAccountingEventTemplateService Templates => CreateService<IGeneralAccountingEventTemplateService>();

        public IRecordJournalContainer GetContainerObject(int journalId)
        {
            var journal = Journals.GetItemById(journalId);
            // Only a stored journal carries the editable flag; the reversal and new containers do
            // not set it.
            return journal == null ? null : new RecordJournalContainer
            {
                GeneralAccountingEvent = journal,
                IsFinanciallyEditable = Journals.IsFinanciallyEditable(journal),
                NextEventId = Journals.GetNextEventId()
            };
        }

        /// <summary>A new journal from the recurring template of that action id, or null when there is no such template.</summary>
        public IRecordJournalContainer GetContainerObjectByActionId(int actionId)
        {
            // A missing template gives null before any new journal is made.
            var template = Templates.GetTemplate(actionId);
            if (template == null)
            {
                return null;
            }
            var journal = Journals.GetNewItem();
            journal.Memo = template.Memo;
            journal.IsTaxInclusive = template.IsTaxInclusive;
            journal.Lines = JournalRules.Copy(template.Lines);
            // Once a template is found, the action row must exist, because First throws when no
            // row has this id.
            var action = Database.Table<CreateFromTemplateAction>().First(a => a.Id == actionId);
            // The action's custom number settings, the template's update on save flag and the
            // action id travel in the container to the save.
            return new RecordJournalContainer
            {
                GeneralAccountingEvent = journal,
                NextEventId = Journals.GetNextEventId(),
                UseCustomNumber = action.UseCustomNumber,
                CustomNumber = action.CustomNumber,
                UpdateTemplateOnSave = template.UpdateTemplateOnSave,
                ActionId = actionId
            };
        }

        /// <summary>A new journal undoing the stored one, or null when it is not stored.</summary>
        public IRecordJournalContainer GetReversalContainerObject(int journalId)
        {
            var journal = Journals.GetItemById(journalId);
            return journal == null ? null : new RecordJournalContainer
            {
                GeneralAccountingEvent = Journals.GetReversal(journal),
                NextEventId = Journals.GetNextEventId()
            };
        }

        public IRecordJournalContainer GetNewContainerObject()
        {
            return new RecordJournalContainer { GeneralAccountingEvent = Journals.GetNewItem(), NextEventId = Journals.GetNextEventId() };
        }

        public void ResetContainer()
        {
            // Only the last saved id is cleared; the context keeps no container.
            UpdatedId = null;
        }

        /// <summary>
        /// Has the screen put its journal in a container, stops at errors, lets listeners refuse
        /// warnings, then saves the journal (posting it) or, when editing a recurring template,
        /// the template.
        /// </summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new RecordJournalContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            // For warnings only, Proceed starts true, so the save goes on unless a listener clears
            // it.
            if (args.ValidationResults.Any())
            {
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }

            var journal = container.GeneralAccountingEvent;
            if (journal == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            // In edit template mode the journal is not posted and UpdatedId is left as it was.
            if (container.IsInEditTemplateMode)
            {
                Templates.UpdateTemplate(container.ActionId, journal);
            }
            else
            {
                journal = journal.IsNew ? Journals.InsertItem(journal) : Journals.UpdateItem(journal);
                // An ActionId above zero means the journal came from a template. The template is
                // then updated from the saved journal, after posting.
                if (container.UpdateTemplateOnSave && container.ActionId > 0)
                {
                    Templates.UpdateTemplate(container.ActionId, journal);
                }
                UpdatedId = journal.Id;
            }
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            // In template mode, SavedObject is the journal as the screen gave it, not a stored
            // one.
            return new SaveResult { SavedObject = journal };
        }

        public IConveyLinkedDocumentsContainer GetLinkedDocuments(IRecordJournalContainer container)
        {
            // A null container, journal or UID gives a null string, which LinksOf turns into no
            // links.
            var links = LinksOf(container?.GeneralAccountingEvent?.UID?.ToString()).ToList();
            // LinkedDocument is the first link itself; LinkedDocuments holds the documents of all
            // links, in table order.
            return new ConveyLinkedDocumentsContainer { LinkedDocument = links.FirstOrDefault(), LinkedDocuments = links.Select(l => l.Document).ToArray() };
        }

        public void LinkDocument(ILinkedDocument toLink)
        {
            // A new row copies the link's fields. The document's relationships are copied into a
            // new list, or an empty one when absent.
            Database.Table<LinkedDocument>().Add(new LinkedDocument
            {
                DocumentId = toLink.DocumentId,
                Document = new Document { DocumentId = toLink.Document?.DocumentId, Relationships = toLink.Document?.Relationships?.ToList() ?? new List<AttachmentRelationship>(), ThumbnailUri = toLink.Document?.ThumbnailUri },
                BusinessEventId = toLink.BusinessEventId,
                BusinessEventLifecycleUid = toLink.BusinessEventLifecycleUid,
                BusinessEventUid = toLink.BusinessEventUid,
                DocType = toLink.DocType
            });
            Database.Save();
        }

        /// <summary>Removes the document's link to the journal; the errors say why when nothing was linked.</summary>
        public IEnumerable<string> UnlinkDocument(ILinkedDocument toUnlink)
        {
            var links = Database.Table<LinkedDocument>();
            // A link matches on both document id and journal UID. Every duplicate link is removed,
            // while the same document stays linked to other journals.
            var found = links.Where(l => l.DocumentId == toUnlink.DocumentId && l.BusinessEventUid == toUnlink.BusinessEventUid).ToList();
            if (!found.Any())
            {
                // Nothing is changed or saved when no link matched.
                return new[] { "The document is not linked to this journal." };
            }
            foreach (var link in found)
            {
                links.Remove(link);
            }
            Database.Save();
            return Enumerable.Empty<string>();
        }

        public IDocument GetDocumentMetadata(string documentId)
        {
            // The first link whose document has that id supplies the metadata, whichever journal
            // it belongs to; the result is null when none matches.
            return Database.Table<LinkedDocument>().Select(l => l.Document).FirstOrDefault(d => d != null && d.DocumentId == documentId);
        }

        public IDictionary<string, int> GetCount(string businessEventUid)
        {
            // The single entry holds the count, which is 0 when nothing is linked. A null uid
            // would throw, because Dictionary refuses null keys.
            return new Dictionary<string, int> { { businessEventUid, LinksOf(businessEventUid).Count() } };
        }

        private IEnumerable<LinkedDocument> LinksOf(string businessEventUid)
        {
            // The null check makes a null uid match no row.
            return Database.Table<LinkedDocument>().Where(l => businessEventUid != null && l.BusinessEventUid == businessEventUid);
        }
    }
}
