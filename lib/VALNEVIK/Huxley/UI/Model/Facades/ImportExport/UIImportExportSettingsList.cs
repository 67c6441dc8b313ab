/*
 * Shows import/export settings objects as a list of UIImportExportSettings facades. The list
 * either starts empty or is filled from the given settings.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ImportExport
{
    public class UIImportExportSettingsList : UIModelList<UIImportExportSettings, IImportExportSettings>
    {
        public UIImportExportSettingsList()
        {
        }

        public UIImportExportSettingsList(IEnumerable<IImportExportSettings> settings) : base(settings)
        {
        }
    }
}
