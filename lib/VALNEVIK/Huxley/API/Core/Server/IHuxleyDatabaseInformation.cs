namespace VALNEVIK.Huxley.API.Core.Server
{
    /// <summary>One company file database on a server.</summary>
    public interface IHuxleyDatabaseInformation
    {
        string Name { get; }
    }
}
