namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>A company file as the screens know it.</summary>
    public interface IUICompanyFile
    {
        System.Guid Id { get; }
        bool IsOnlineFile { get; }
        IUICompanyFileLicence Licence { get; }
        IUIProductProfile ProductProfile { get; }
        bool IsReadOnly { get; }
        IUIConnection Connection { get; }
        bool IsConnectionToLocalServer { get; }
        int ServerLocatorPort { get; }
        IUICompanyFileApplication Application { get; }
        System.Threading.CancellationTokenSource CancellationTokenSource { get; }
        bool IsUserInRole(VALNEVIK.Huxley.API.Enums.SystemRoleId role);
        bool Close(bool force);
        T CreateService<T>() where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase;
    }
}
