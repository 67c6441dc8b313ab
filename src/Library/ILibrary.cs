/*
 * Gives access to a library. Items can be listed synchronously or asynchronously with
 * cancellation, and maintenance can run over a set of items. It can import a source file into a
 * folder on a server, report the import share path, and check that a chosen item exists. It also
 * exposes its ILibraryService and a LibraryType value.
 */
using System;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Library;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public interface ILibrary
    {
        IList<UILibraryItem> GetLibraryItems(ILibraryContext libraryContext);

        Task<IList<UILibraryItem>> GetLibraryItemsAsync(ILibraryContext context, CancellationToken cancellationToken);
        Task<bool> PerformMaintenanceOnLibraryItemsAsync(IEnumerable<UILibraryItem> libraryItems, CancellationToken token);
        void DoImport(UILibraryServerAddress server, string sourceFileName, string folderName);

        string GetImportSharePath(UILibraryServerAddress server);

        bool CheckSelectedItemExists(UILibraryServerAddress server, LibraryBrowserActionParameter screenMode, UILibraryBrowserResult result);

        ILibraryService GetLibraryService();

        Type LibraryType { get; }
    }
}
