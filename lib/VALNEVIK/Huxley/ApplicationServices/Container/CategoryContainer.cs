/*
 * One instance serves both the single-category and category-list contracts, so a category and the
 * category summaries travel together.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    /// <summary>The categories a category screen works on.</summary>
    public class CategoryContainer : ICategoryContainer, ICategoryListContainer
    {
        public ICategory Category { get; set; }
        public IEnumerable<ICategorySummary> Categories { get; set; }
    }
}
