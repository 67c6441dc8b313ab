namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The online sync service's answer when a sync could not go on.</summary>
    public class ValnevikSyncFault
    {
    }
}
