namespace VALNEVIK.Huxley.API.Configuration
{
    /// <summary>The program version a company file was last used with, its product and its layout version.</summary>
    public class CompanyFileVersion
    {
        public CompanyFileVersion(int majorVersion, int minorVersion, IProductProfile productProfile, int schemaVersion, int schemaMinorVersion)
        {
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
            ProductProfile = productProfile;
            SchemaVersion = schemaVersion;
            SchemaMinorVersion = schemaMinorVersion;
        }

        public int MajorVersion { get; }
        public int MinorVersion { get; }
        public IProductProfile ProductProfile { get; }
        public int SchemaVersion { get; }
        public int SchemaMinorVersion { get; }
    }
}
