using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PreferencesContainer : IPreferencesContainer
    {
        public IIntCompanyPreferences CompanyPreferences { get; set; }
        public IUserPreferences UserPreferences { get; set; }
        public bool InitialUseMultiCurrencyValue { get; set; }

        /// <summary>The preferences declare no rules of their own; their checks are made by the screens.</summary>
        public IEnumerable<IBusinessRuleDescriptor> CompanyPreferenceRules { get; } = new List<IBusinessRuleDescriptor>();
    }
}
