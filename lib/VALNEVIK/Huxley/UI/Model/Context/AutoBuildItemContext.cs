using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the auto-build screen: the items that can be built from their components.</summary>
    public class AutoBuildItemContext : UIContext
    {
        public AutoBuildItemContext(IUIContext session) : base(session)
        {
        }

        /// <summary>Every active inventoried item with components to build it from.</summary>
        public IEnumerable<IAutoBuildItemSummary> GetAutoBuildItemSummary()
        {
            return GetAutoBuildItemSummary(null);
        }

        /// <summary>The given items that can be built, or all such items when none are given; none to build yet, at the primary location.</summary>
        public IEnumerable<IAutoBuildItemSummary> GetAutoBuildItemSummary(IList<int> itemIds)
        {
            return CreateService<VALNEVIK.Huxley.Presentation.API.IPresentationInventoryService>().GetAutoBuildItemSummary(itemIds);
        }
    }
}
