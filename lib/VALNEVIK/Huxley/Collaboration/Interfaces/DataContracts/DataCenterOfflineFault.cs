namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The online service's answer while its data centre is offline.</summary>
    public class DataCenterOfflineFault
    {
    }
}
