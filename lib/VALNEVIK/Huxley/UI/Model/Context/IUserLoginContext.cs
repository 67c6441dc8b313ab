/*
 * Contract for signing in. It covers plain login, login linked to a Mydot username, login by that
 * username alone and creating a user for it. It also clears the company file, wraps a company file
 * connection and creates services for a UI company file.
 */
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The sign-in screen's context: signs a user in to the company file.</summary>
    public interface IUserLoginContext : IUIContext
    {
        void Login(string userName, string password);
        void LoginAndLinkMydot(string userName, string password, string myUsername);
        bool LoginAsMydotUsername(string myUsername);
        string CreateNewUserForMydot(string userName, string password, string myUsername);
        void ClearCompanyFile();
        IUICompanyFile GetCompanyFile(VALNEVIK.Huxley.API.Core.ICompanyFile connection);
        T CreateService<T>(VALNEVIK.Huxley.UI.Model.Facades.Common.UICompanyFile companyFile) where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase;
    }
}
