/*
 * Saves the company's online-confirmation preference through the preferences service, then copies
 * the same value into the UI context's preferences. It also returns the licence file extension
 * used for phone activation.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Company;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.ActivationAndConfirmation
{
    internal class ActivationConfirmationHelper
    {
        #region Private Fields

        private readonly IUIContext _uiContext;

        #endregion

        #region Construction

        public ActivationConfirmationHelper(IUIContext context)
        {
            _uiContext = context;
        }

        #endregion

        public void SaveAutomaticConfirmation(bool automaticConfirmation)
        {
            // Returns early when the UI copy already matches, so an unchanged setting costs no
            // service call and no persist.
            if (_uiContext.CompanyPreferences.ConfirmOnline == automaticConfirmation)
            {
                return;
            }

            var service = _uiContext.CreateService<ICompanyPreferencesService>(false);

            // Don't use the UICompanyPreferences object - it might have already been cached.
            var c = (IIntCompanyPreferences)service.GetPreferences();
            c.ConfirmOnline = automaticConfirmation;

            // Persist
            service.SetPreferences(c);

            // This runs only after SetPreferences returns, so if persisting throws, the UI copy
            // keeps its old value.
            _uiContext.CompanyPreferences.ConfirmOnline = automaticConfirmation;
        }

        #region configuration
        public string GetLicenceFileExtension()
        {
            return Resources.Constants.ActivationConfirmationWizard_ByPhone_LicenceFileExtension;
        }
        #endregion
    }
}
