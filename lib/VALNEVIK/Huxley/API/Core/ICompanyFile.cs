namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>An open company file, as the services that import into it know it.</summary>
    public interface ICompanyFile : System.IDisposable
    {
        bool ProxyServiceRequired { get; }
        void Login(string userName, string password);
        void Logout();
    }
}
