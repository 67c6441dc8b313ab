using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The names of every custom list, custom field and price level, with the rules their names keep.</summary>
    public interface ICustomListFieldsAndNamesContainer : IObjectContainer
    {
        IList<ICustomList> CustomLists { get; set; }
        IList<ICustomField> CustomFields { get; set; }
        IList<IPriceLevel> PriceLevels { get; set; }
        IEnumerable<IUIBusinessRuleDescriptor> CustomListRules { get; }
        IEnumerable<IUIBusinessRuleDescriptor> CustomFieldRules { get; }
        IEnumerable<IUIBusinessRuleDescriptor> PriceLevelRules { get; }
    }
}
