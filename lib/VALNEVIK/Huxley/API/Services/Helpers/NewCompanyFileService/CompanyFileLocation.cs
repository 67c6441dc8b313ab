namespace VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService
{
    /// <summary>Where a new company file is made: on this computer or a library, or online.</summary>
    public enum CompanyFileLocation
    {
        Local,
        ValneVik
    }
}
