/*
 * Holds custom lists, custom fields and price levels as settable lists, each paired with a
 * sequence of UI business rule descriptors for that kind. The six properties are independent, so
 * setting a list does not set its rules.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class CustomListFieldsAndNamesContainer : ICustomListFieldsAndNamesContainer
    {
        public IList<ICustomList> CustomLists { get; set; }
        public IList<ICustomField> CustomFields { get; set; }
        public IList<IPriceLevel> PriceLevels { get; set; }
        public IEnumerable<IUIBusinessRuleDescriptor> CustomListRules { get; set; }
        public IEnumerable<IUIBusinessRuleDescriptor> CustomFieldRules { get; set; }
        public IEnumerable<IUIBusinessRuleDescriptor> PriceLevelRules { get; set; }
    }
}
