namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>The online service's answer when the company file is being maintained.</summary>
    public class MaintenanceInProgressFault
    {
    }
}
