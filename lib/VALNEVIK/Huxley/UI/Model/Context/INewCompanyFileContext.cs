using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the new company file assistant, before the new file is open.</summary>
    public interface INewCompanyFileContext : IUIContext
    {
        void SaveOnlineFilesInfo(INewCompanyFileSettings answers);
    }
}
