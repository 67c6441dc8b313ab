/*
 * Saves the user's choice on whether to be prompted about old tax tables: the flag is set on the
 * in-memory preferences, written through the preferences service, and then the global cache is
 * cleared.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    using Base;

    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Services.Core;
    using VALNEVIK.Huxley.UI.API;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Users;

    public class NotEntitledToTaxTablesAlertController : BaseController
    {
        public void SetPromptForOldTaxTablesClose(bool value)
        {
            if (UserPreferences != null)
            {
                UserPreferences.PromptForOldTaxTables = value;

                var userPreferences = UserPreferences as UIUserPreferences;

                // If the preferences are not the UI facade type, nothing is saved, but the
                // in-memory flag set above stays changed.
                if (userPreferences == null)
                {
                    return;
                }

                IUserPreferencesService preferenceService = Context.CreateService<IUserPreferencesService>(false);

                if (preferenceService == null)
                {
                    return;
                }

                preferenceService.SetPreferences(userPreferences.BusinessObject);

                Context.ClearCache(SetType.Global);
            }
        }
    }
}
