/*
 * Holds company and user preferences side by side as settable references. Beside them are a flag
 * for the starting multi-currency value and read-only rule descriptors for company preferences.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The company's and the user's preferences, saved together.</summary>
    public interface IPreferencesContainer : IObjectContainer
    {
        IIntCompanyPreferences CompanyPreferences { get; set; }
        IUserPreferences UserPreferences { get; set; }
        bool InitialUseMultiCurrencyValue { get; set; }
        IEnumerable<IBusinessRuleDescriptor> CompanyPreferenceRules { get; }
    }
}
