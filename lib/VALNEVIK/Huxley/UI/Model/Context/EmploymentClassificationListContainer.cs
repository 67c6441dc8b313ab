/*
 * Wraps a sequence of employment classification summaries in one object. The sequence is set only
 * in the constructor and exposed as given, null included.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class EmploymentClassificationListContainer
    {
        public EmploymentClassificationListContainer(IEnumerable<IEmploymentClassificationSummary> employmentClassifications)
        {
            EmploymentClassifications = employmentClassifications;
        }

        public IEnumerable<IEmploymentClassificationSummary> EmploymentClassifications { get; }
    }
}
