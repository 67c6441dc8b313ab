using VALNEVIK.Huxley.API.Services.Helpers.MigratorService;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Migrator
{
    public class UIMigrateMyoFileSettings : UIObject<IMigrateMyoFileSettings>
    {
        public UIMigrateMyoFileSettings()
        {
        }

        public UIMigrateMyoFileSettings(IMigrateMyoFileSettings settings) : base(settings)
        {
        }

        public string SourceMyoFilePath
        {
            get { return BusinessObject.SourceMyoFilePath; }
            set
            {
                BusinessObject.SourceMyoFilePath = value;
                OnPropertyChanged(nameof(SourceMyoFilePath));
            }
        }
    }
}
