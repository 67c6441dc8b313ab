/*
 * Preferences controller for the setup assistant that fills text templates with the localised
 * product name.
 */
using VALNEVIK.Huxley.UI.Controllers.Setup;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.API.Services.Utilities;
using VALNEVIK.Huxley.UI.Utilities;

// ReSharper disable once CheckNamespace

namespace VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants
{
    public class ESACustomiseController : PreferencesController
    {
        public string ProductName
        {
            get
            {
                return ProductCode.GetLocalisedText(ProductProfile);
            }
        }

        /// <summary>
        /// Puts ProductName in place of {0}. string.Format throws on a null template or on any
        /// placeholder index above 0.
        /// </summary>
        public string setupText(string srcstr)
        {
            return string.Format(srcstr, ProductName);
        }
    }
}
