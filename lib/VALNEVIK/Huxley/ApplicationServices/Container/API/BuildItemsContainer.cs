/*
 * Holds a build-item event with its id, an editing flag, auto-build components and line
 * containers.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class BuildItemsContainer : IBuildItemsContainer
    {
        public IBuildItemEvent BuildItem { get; set; }
        public string BuildItemEventId { get; set; }
        /// <summary>
        /// Defaults to true until a caller clears it.
        /// </summary>
        public bool IsFinanciallyEditable { get; set; } = true;
        /// <summary>
        /// Both lists start empty, so a caller can add to them without a null check.
        /// </summary>
        public IList<IAutoBuildItemComponent> AutoBuildItemComponents { get; set; } = new List<IAutoBuildItemComponent>();
        public IList<IBuildItemLineContainer> BuildItemLineContainers { get; set; } = new List<IBuildItemLineContainer>();
    }
}
