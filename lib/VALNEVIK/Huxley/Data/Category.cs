/*
 * Serves a category as entity, summary and lookup from one object. New categories start active,
 * and a category counts as new while its Id is zero.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class Category : ICategory, ICategorySummary, ICategoryLookup
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Identifier { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
