namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>Where an online backup request stands, by the name of its state.</summary>
    public class OnlineBackupRequestStatus
    {
        public string Status { get; set; }
    }
}
