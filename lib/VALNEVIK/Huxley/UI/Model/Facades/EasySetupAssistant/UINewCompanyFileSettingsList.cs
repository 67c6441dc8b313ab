/*
 * A list of new company file settings held as UINewCompanyFileSettings models over
 * INewCompanyFileSettings items, either empty or built by the UIModelList base from given
 * settings.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.EasySetupAssistant
{
    public class UINewCompanyFileSettingsList : UIModelList<UINewCompanyFileSettings, INewCompanyFileSettings>
    {
        public UINewCompanyFileSettingsList() { }

        public UINewCompanyFileSettingsList(IEnumerable<INewCompanyFileSettings> items) : base(items) { }
    }
}
