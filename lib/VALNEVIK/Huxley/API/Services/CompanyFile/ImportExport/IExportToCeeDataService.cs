using System;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>Writes the posted journal lines of a period as the accountant's XML feed.</summary>
    public interface IExportToCeeDataService : IServiceBase
    {
        event ExportToCeeDataProgress ExportToCeeDataProgress;
        string ExportToCeeData(DateTime fromDate, DateTime toDate, string collection);
    }
}
