using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The preferences screens' context. Company and user preferences are both kept in the file's
    /// settings record; each is edited on its own copy, and saving writes the company copy with the
    /// user's choices on it.
    /// </summary>
    public class PreferencesContext : ContainerProcessContext<IPreferencesContainer>, IPreferencesContext
    {
        public PreferencesContext(IUIContext session) : base(session)
        {
            var service = CreateService<ICompanyPreferencesService>();
            Container = new PreferencesContainer
            {
                CompanyPreferences = (IIntCompanyPreferences)service.GetPreferences(),
                UserPreferences = (IUserPreferences)service.GetPreferences()
            };
        }

        protected override object SaveContainer(IPreferencesContainer container)
        {
            var preferences = container.CompanyPreferences;
            var user = container.UserPreferences;
            var settings = (IUserPreferences)preferences;
            settings.SearchAccountsByName = user.SearchAccountsByName;
            settings.SearchCustomersById = user.SearchCustomersById;
            settings.SearchItemsByName = user.SearchItemsByName;
            settings.IncludeItemsonTimeBillingInvoices = user.IncludeItemsonTimeBillingInvoices;
            CreateService<ICompanyPreferencesService>().SetPreferences(preferences);
            return preferences;
        }
    }
}
