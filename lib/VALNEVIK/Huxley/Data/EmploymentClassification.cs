/*
 * An employment classification with only an id and a description, serving the entity, lookup and
 * summary interfaces at once; Id zero marks one not yet saved.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class EmploymentClassification : IEmploymentClassification, IEmploymentClassificationLookup, IEmploymentClassificationSummary
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Description { get; set; }
    }
}
