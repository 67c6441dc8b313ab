/*
 * A model list of send-to-accountant setting wrappers; the item constructor passes the settings to
 * the base list unchanged, and the empty constructor adds nothing.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.SendToAccountant;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SendToAccountant
{
    public class UISendToAccountantSettingsList : UIModelList<UISendToAccountantSettings, ISendToAccountantSettings>
    {
        public UISendToAccountantSettingsList() { }

        public UISendToAccountantSettingsList(IEnumerable<ISendToAccountantSettings> items) : base(items) { }
    }
}
