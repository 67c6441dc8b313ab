using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// Carries the rows of an inventory count; null until set.
    /// </summary>
    public class CountInventoryContainer : ICountInventoryContainer
    {
        public IEnumerable<ICountInventorySummary> CountInventorySummary { get; set; }
    }
}
