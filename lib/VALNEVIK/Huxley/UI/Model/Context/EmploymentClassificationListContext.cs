using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the employment classifications list: reads the employment classifications as list rows, by name.</summary>
    public class EmploymentClassificationListContext : UIContext
    {
        public EmploymentClassificationListContext(IUIContext session) : base(session)
        {
        }

        public EmploymentClassificationListContainer GetContainerObject()
        {
            return new EmploymentClassificationListContainer(Database.Table<EmploymentClassification>().OrderBy(r => r.Description).Select(r => (IEmploymentClassificationSummary)Database.Copy(r)).ToList());
        }
    }
}
