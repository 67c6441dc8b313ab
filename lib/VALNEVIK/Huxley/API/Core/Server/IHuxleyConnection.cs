namespace VALNEVIK.Huxley.API.Core.Server
{
    /// <summary>A connection to one company file.</summary>
    public interface IHuxleyConnection
    {
        string FilePath { get; }
    }
}
