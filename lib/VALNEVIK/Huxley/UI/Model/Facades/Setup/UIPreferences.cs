/*
 * Gathers the company preferences, user preferences and send-email profile into one object that is
 * also its own business object. Each setter stores its part and, when the part is an IUIObject,
 * subscribes to its UIPropertyChanged event. Every change then adds the property name to one
 * shared set and is raised again on this object under the same name. Callers can ask whether
 * anything changed outside a given set of names, and validation comes only from the company
 * preferences.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Setup
{
    /// <summary>
    /// The preferences screen's record: the company's and the user's preferences and the e-mail
    /// sender. A change of any of them is a change of this record, and the changed properties are
    /// remembered.
    /// </summary>
    public class UIPreferences : UIObject<IUIPreferences>, IUIPreferences
    {
        /// <summary>
        /// Changed property names from all followed parts; a name is kept once however often it
        /// changes, and parts that share a property name share one entry.
        /// </summary>
        private readonly HashSet<string> _dirtyProperties = new HashSet<string>();

        public UIPreferences()
        {
            BusinessObject = this;
        }

        public IUICompanyPreferences CompanyPreferences { get; private set; }

        public IUIUserPreferences UserPreferences { get; private set; }

        public IUICompanySendEmailProfile CompanySendEmailProfile { get; private set; }

        public void SetCompanyPreferences(IUICompanyPreferences preferences)
        {
            CompanyPreferences = preferences;
            Follow(preferences);
        }

        public void SetUserPreferences(IUIUserPreferences preferences)
        {
            UserPreferences = preferences;
            Follow(preferences);
        }

        public void SetCompanySendEmailProfile(IUICompanySendEmailProfile profile)
        {
            CompanySendEmailProfile = profile;
            Follow(profile);
        }

        public bool ContainsAnyDirtyPropertApartFrom(IEnumerable<string> propertyNames)
        {
            // True when some recorded name is not in propertyNames; e.g. dirty {Rate, Theme} with
            // propertyNames {Theme} gives true, with {Rate, Theme, Font} gives false, and an empty
            // set gives false.
            return _dirtyProperties.Except(propertyNames).Any();
        }

        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            return (CompanyPreferences as IUIValidatableLocal)?.ValidationResultsLocal() ?? Enumerable.Empty<IUIValidationResult>();
        }

        private void Follow(object model)
        {
            var uiObject = model as IUIObject;
            if (uiObject != null)
            {
                uiObject.UIPropertyChanged += (sender, args) =>
                {
                    _dirtyProperties.Add(args.PropertyName);
                    OnPropertyChanged(args.PropertyName, true);
                };
            }
        }
    }
}
