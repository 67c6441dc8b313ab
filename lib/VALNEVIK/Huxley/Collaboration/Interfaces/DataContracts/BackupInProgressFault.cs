namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The online service's answer when another backup of the company file is in progress.</summary>
    public class BackupInProgressFault
    {
    }
}
