using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A build of items with what its lines show, saved in one process.</summary>
    public interface IBuildItemsContainer : IObjectContainer
    {
        IBuildItemEvent BuildItem { get; set; }
        /// <summary>The build's inventory journal number, or the next free one for a new build.</summary>
        string BuildItemEventId { get; }
        bool IsFinanciallyEditable { get; }
        /// <summary>The components an auto-build takes in all.</summary>
        IList<IAutoBuildItemComponent> AutoBuildItemComponents { get; }
        /// <summary>What each line of the build shows of its item, in line order.</summary>
        IList<IBuildItemLineContainer> BuildItemLineContainers { get; }
    }
}
