namespace VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts
{
    /// <summary>A local copy kept in step with an online company file.</summary>
    public class OnlineFileLink
    {
        public string LocalFilePath { get; set; }
        public bool AutoSync { get; set; }
        public double Interval { get; set; }
    }
}
