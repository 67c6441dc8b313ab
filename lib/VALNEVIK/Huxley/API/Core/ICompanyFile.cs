namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>An open company file, as the services that import into it know it.</summary>
    public interface ICompanyFile : System.IDisposable
    {
        System.Guid Id { get; }
        bool ProxyServiceRequired { get; }
        bool Login(string userName, string password);
        void Logout();
    }
}
