using System;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>A company file is always written in the format of the program that has it open, so both versions are the program's.</summary>
    public class CompanyFileApplication : IUICompanyFileApplication
    {
        public Version Version => typeof(CompanyFileApplication).Assembly.GetName().Version;

        public Version FileVersion => Version;

        public T CreateService<T>(IUICompanyFile companyFile) where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase => companyFile.CreateService<T>();

        public T CreateCollabService<T>() where T : class => new Facades.Common.UIContext(null, null).CreateCollabService<T>();

        /// <summary>A company file on disk is never opened through the online sign-in.</summary>
        public bool LoggedIntoCloud => false;

        public int GetLocalServerLocatorPortNumber() => VALNEVIK.Huxley.UI.Framework.Utilities.ClientNetworkHelper.GetLocalServerLocatorPortNumber();

        public VALNEVIK.Huxley.Library.API.ILibraryService CreateLibraryService(string server, int port) => new Facades.Common.UIContext(null, null).CreateLibraryService(server, port);

        /// <summary>The local library is served by the local server, at its locator port.</summary>
        public int GetLocalLibraryPortNumber() => GetLocalServerLocatorPortNumber();
    }
}
