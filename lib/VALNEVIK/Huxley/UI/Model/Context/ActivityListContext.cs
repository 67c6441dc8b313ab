/*
 * Reads every stored activity and maps each one to a list row summary, then hands the rows to the
 * activities list in an ActivityListContainer.
 */
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the activities list: reads the activities as list rows.</summary>
    public class ActivityListContext : UIContext
    {
        public ActivityListContext(IUIContext session) : base(session)
        {
        }

        public ActivityListContainer GetContainerObject()
        {
            // The rows are built in one pass and materialised with ToList, so the list does not
            // query the database again. An activity that is not visible is shown as inactive.
            return new ActivityListContainer(Database.Table<Activity>()
                .Select(a => (IActivitySummary)new ActivitySummary
                {
                    Id = a.Id,
                    Identifier = a.Identifier,
                    Name = a.Name,
                    UnitType = a.UnitType,
                    Rate = a.Rate,
                    IsInactive = !a.IsVisible
                })
                .ToList());
        }
    }
}
