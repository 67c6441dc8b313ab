/*
 * Export criteria with an optional from date and an optional to date.
 */
using System;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    public interface IExportDateCriteria : IExportCriteria
    {
        DateTime? FromDate { get; set; }
        DateTime? ToDate { get; set; }
    }
}
