namespace VALNEVIK.Huxley.Utilities.ServiceContext
{
    /// <summary>What the online services are told about the program calling them.</summary>
    public interface IServiceContext
    {
        string HuxleyVersion { get; }
    }
}
