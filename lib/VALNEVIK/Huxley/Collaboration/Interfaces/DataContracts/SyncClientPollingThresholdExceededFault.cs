namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The sync ended because the client waited longer than the online service allows.</summary>
    public class SyncClientPollingThresholdExceededFault : ValnevikSyncFault
    {
    }
}
