using VALNEVIK.Huxley.API.Services.Helpers.MigratorService;

namespace VALNEVIK.Huxley.Data
{
    public class MigrateMyoFileSettings : IMigrateMyoFileSettings
    {
        public string SourceMyoFilePath { get; set; }
        public string UpgradedFileName { get; set; }
        public string UpgradedFilePath { get; set; }
        public string TempWorkingPathName { get; set; }
    }
}
