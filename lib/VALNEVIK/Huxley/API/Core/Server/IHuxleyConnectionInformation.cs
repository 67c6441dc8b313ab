namespace VALNEVIK.Huxley.API.Core.Server
{
    /// <summary>Where a company file is, from which a connection to it is made.</summary>
    public interface IHuxleyConnectionInformation
    {
        IHuxleyConnection CreateConnection();
    }
}
