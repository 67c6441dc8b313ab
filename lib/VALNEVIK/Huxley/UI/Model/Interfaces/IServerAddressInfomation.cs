namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>Where a company file server's locator answers.</summary>
    public interface IServerAddressInfomation
    {
        string ServerName { get; set; }
        int PortNumber { get; set; }
    }
}
