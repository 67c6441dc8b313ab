using System;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.Domain.API
{
    public static class CompanyFileExtensions
    {
        /// <summary>The id of the company file's data, as its licence records it, or the file's own id when the licence has none.</summary>
        public static Guid GetDataFileGuid(this IUICompanyFile companyFile) => companyFile.Licence.DataFileGuid ?? companyFile.Id;
    }
}
