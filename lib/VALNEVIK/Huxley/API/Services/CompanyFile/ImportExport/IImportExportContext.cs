using System;

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>An import file opened for reading its records.</summary>
    public interface IImportExportContext : IDisposable
    {
        void Close();
    }
}
