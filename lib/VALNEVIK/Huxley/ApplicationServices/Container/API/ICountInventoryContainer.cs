/*
 * Unlike most containers here it does not extend IObjectContainer.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The rows of an inventory count.</summary>
    public interface ICountInventoryContainer
    {
        IEnumerable<ICountInventorySummary> CountInventorySummary { get; }
    }
}
