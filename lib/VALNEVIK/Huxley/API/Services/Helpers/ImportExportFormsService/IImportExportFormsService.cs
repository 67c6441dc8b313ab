/*
 * Moves custom forms to and from a folder: export takes form definition ids and a folder, import
 * takes a folder and a duplicate check mode, and each returns a list of form results. Progress is
 * raised through the event as text and a percentage, and the default folder and log file name are
 * read-only.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportFormsService
{
    public interface IImportExportFormsService : IServiceBase
    {
        string DefaultFolderPath { get; }
        string LogFileName { get; }
        event EventHandler<ImportExportFormsProgressEventArgs> ImportExportFormProgress;
        IList<ImportExportFormResult> ExportCustomForms(int[] formDefinitionIds, string folderPath);
        IEnumerable<string> GetCustomFormFiles(string folderPath);
        IList<ImportExportFormResult> ImportCustomForms(string folderPath, DuplicateCheckMode duplicateCheckMode);
    }
}
