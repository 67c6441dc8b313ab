/*
 * Polls for in-tray documents whose OCR data has not arrived yet and hands each newly completed
 * one to a callback. CheckForUpdatesAsync runs GetLatestChanges as a task. That method fetches
 * metadata only for incomplete documents and swaps completed ones into the shared _documents list,
 * so later checks skip them. HandleTaskComplete then runs on the supplied scheduler and either
 * logs a fault or passes each completed document to the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.Utilities;
using System.Threading.Tasks;

namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
    public class InTrayDocumentsDataRefresher : IInTrayDocumentsDataRefresher
    {
        private readonly IInTrayContext _context;
        private readonly Action<IDocument> _onDocumentReadyFunc;
        private readonly IList<IDocument> _documents;
        private readonly TaskScheduler _scheduler;

        public InTrayDocumentsDataRefresher(IInTrayContext context, IEnumerable<IDocument> documents, Action<IDocument> onDocumentReadyFunc, TaskScheduler scheduler)
        {
            _context = context;
            _onDocumentReadyFunc = onDocumentReadyFunc;
            // Copies the input so that replacements made by GetLatestChanges never touch the
            // caller's sequence; null gives an empty list, and CheckForUpdatesAsync then does
            // nothing.
            _documents = documents == null ? new List<IDocument>() : documents.ToList();
            _scheduler = scheduler;
        }

        /// <summary>
        /// Will get the latest changes and broadcast to subscribers
        /// </summary>
        public void CheckForUpdatesAsync()
        {
            if (_documents.Count == 0)
            {
                return;
            }
            var task = Task.Factory.StartNew<List<IDocument>>(GetLatestChanges);
            // The continuation runs on _scheduler, so the callback executes wherever that
            // scheduler dispatches, not on the task that fetched the metadata.
            task.ContinueWith(HandleTaskComplete, _scheduler);
        }
        /// <summary>
        /// Only requests metadata if there are documents whose OCR is not yet complete
        /// </summary>
        internal List<IDocument> GetLatestChanges()
        {
            var missingInstalledDocumentIds = _documents
                .Where(a => !IsDocumentOcrComplete(a))
                .Select(a => a.DocumentId).ToList();

            if (missingInstalledDocumentIds.Count == 0)
            {
                return new List<IDocument>();
            }

            var current = _context.GetMetadata(missingInstalledDocumentIds);

            var completed = current.Where(IsDocumentOcrComplete).ToList();
            // Example: three documents, two without InTrayData. Both ids are requested and one
            // comes back complete, so it replaces its entry here and the returned list holds one
            // document; the next check then requests only the other id.
            for (var i = 0; i < _documents.Count; i++)
            {
                var updated = completed.FirstOrDefault(d => Equals(d.DocumentId, _documents[i].DocumentId));
                if (updated != null)
                {
                    _documents[i] = updated;
                }
            }
            return completed;
        }

        /// <summary>
        /// Applies the changes to the UI.
        /// </summary>
        internal void CompleteUiUpdate(IEnumerable<IDocument> documents)
        {
            documents.ForEach(_onDocumentReadyFunc);
        }

        private void HandleTaskComplete(Task<List<IDocument>> task)
        {
            // On a fault the exception is logged and no document is reported, so the callback
            // never sees a partial result.
            if (task.IsFaulted && task.Exception != null)
            {
                Log(task.Exception);
                return;
            }
            CompleteUiUpdate(task.Result);
        }

        internal static bool IsDocumentOcrComplete(IDocument document)
        {
            return document.InTrayData != null;
        }

        private static void Log(Exception exception)
        {
            var logger = LogManager.GetCurrentClassLogger();
            logger.LogException(LogLevel.Error, "Smart Document Asynchronous Update", exception);
        }
    }
}
