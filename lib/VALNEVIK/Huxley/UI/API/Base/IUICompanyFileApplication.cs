using System;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The program a company file is open in: its version, and the version of the file's format.</summary>
    public interface IUICompanyFileApplication
    {
        Version Version { get; }
        Version FileVersion { get; }
        T CreateService<T>(IUICompanyFile companyFile) where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase;
        T CreateCollabService<T>() where T : class;
        int GetLocalServerLocatorPortNumber();
        bool LoggedIntoCloud { get; }
        VALNEVIK.Huxley.Library.API.ILibraryService CreateLibraryService(string server, int port);
        int GetLocalLibraryPortNumber();
    }
}
