/*
 * Holds several upgrade settings as UIMigrateMyoFileSettings facades. It derives from UIModelList
 * rather than the entity or object lists, and both constructors only pass on to that base.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Helpers.MigratorService;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Migrator
{
    public class UIMigrateMyoFileSettingsList : UIModelList<UIMigrateMyoFileSettings, IMigrateMyoFileSettings>
    {
        public UIMigrateMyoFileSettingsList()
        {
        }

        public UIMigrateMyoFileSettingsList(IEnumerable<IMigrateMyoFileSettings> settings) : base(settings)
        {
        }
    }
}
