/*
 * List of timesheet rows; all of its behaviour is inherited from UIModelList.
 */
using VALNEVIK.Huxley.LLBLDomain.Entities.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Timesheet
{
    public class UITimesheetRowList : UIModelList<UITimesheetRow, TimesheetContainerRow>
    {
    }
}
