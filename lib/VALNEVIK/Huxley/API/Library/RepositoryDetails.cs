namespace VALNEVIK.Huxley.API.Library
{
    /// <summary>Where a company file is kept: its folder and file name, and whether it is of the older format.</summary>
    public class RepositoryDetails
    {
        public string Location { get; set; }
        public string Name { get; set; }
        public bool IsLegacyRepository { get; set; }
    }
}
