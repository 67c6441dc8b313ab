/*
 * Delegate type that creates an ICompanyFileActivationChecker from a company file's licence, UI
 * helpers, display name, licence service and preferences.
 */
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public delegate ICompanyFileActivationChecker CompanyFileActivationCheckerFactory
    (IUICompanyFileLicence companyFileLicence,
        IUIViewPresenter uiViewPresenter,
        IMessageBoxAlert messageBoxAlert,
        string companyFileDisplayName,
        ILicenceService licenceService,
        IUICompanyPreferences preferences);
}
