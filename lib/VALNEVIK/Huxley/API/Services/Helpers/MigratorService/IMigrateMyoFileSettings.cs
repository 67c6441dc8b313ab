namespace VALNEVIK.Huxley.API.Services.Helpers.MigratorService
{
    /// <summary>What upgrading an older-format company file needs: the file, where the upgraded file goes and a working folder.</summary>
    public interface IMigrateMyoFileSettings
    {
        string SourceMyoFilePath { get; set; }
        string UpgradedFileName { get; set; }
        string UpgradedFilePath { get; set; }
        string TempWorkingPathName { get; set; }
    }
}
