namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Where a company file is kept.</summary>
    public enum CompanyFileType
    {
        Local,
        Network,
        Online,
        SBS
    }
}
