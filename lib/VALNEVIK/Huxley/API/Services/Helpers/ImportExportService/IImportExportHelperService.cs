using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>The import and export screen's service: new settings, the fields of each kind of record, and writing export files.</summary>
    public interface IImportExportHelperService : IServiceBase
    {
        event ExportProgress ExportProgress;
        IImportHelperService ImportHelperService { get; }
        IImportExportSettings GetNewImportExportSettings();
        IExportCriteria GetNewExportCriterias();
        IList<IExportField> GetAvailableFieldsForExport(Type domainType);
        bool ExportFile(ImportExportSubTypes subType, string fileName, string delimiter, bool isFirstLineHeader, IList<IExportField> fields, IExportCriteria criteria);
        IEnumerable<ICustomListValue> GetCustomListValues(int customListId);
        ICustomList GetCustomListByType(CustomListType type, int index);
    }
}
