using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    public partial class HourlyWagesPayrollCategoryController
    {
        /// <summary>A category made on the hourly wages screen is paid by the hour.</summary>
        protected override void OnAfterDataRecordCreated(UIHourlyWagesPayrollCategory dataRecord)
        {
            base.OnAfterDataRecordCreated(dataRecord);
            dataRecord.WageType = WagePayrollCategoryType.Hourly;
        }
    }
}
