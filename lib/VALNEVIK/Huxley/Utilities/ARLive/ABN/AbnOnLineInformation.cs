namespace VALNEVIK.Huxley.Utilities.ARLive.ABN
{
    /// <summary>What the online business register lookup of an ABN answered.</summary>
    public class AbnOnLineInformation
    {
        public AbnOnLineStatus Status { get; set; }
        public string EntityName { get; set; }
    }
}
