/*
 * Wraps one hourly wages line of a pay for leave tracking. Hours, dates and the entitlement
 * category write straight through to the line, each followed by a change notification. The line's
 * description is looked up in the pay run reference data, which InjectReferenceDataContainer must
 * supply before Description is read.
 */
using System;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>The leave an hourly wages line of a pay pays: the entitlement its hours are taken from and the days of leave.</summary>
    public class UIEmployeePaymentLeaveTrackingInfo : UIObject<IEmployeePaymentTemplateHourlyWagesLine>
    {
        /// <summary>
        /// Set only by InjectReferenceDataContainer and null until then.
        /// </summary>
        private IPayRunReferenceDataContainer _referenceData;

        public UIEmployeePaymentLeaveTrackingInfo()
        {
        }

        public UIEmployeePaymentLeaveTrackingInfo(IEmployeePaymentTemplateHourlyWagesLine line) : base(line)
        {
        }

        public void InjectReferenceDataContainer(IPayRunReferenceDataContainer referenceData)
        {
            _referenceData = referenceData;
        }

        public int HourlyWagesPayrollCategoryId => BusinessObject.HourlyWagesPayrollCategoryId;

        /// <summary>
        /// Indexes the reference data's categories by the line's hourly wages category id. Reading
        /// it therefore needs the container injected and that id present among its categories.
        /// </summary>
        public string Description => _referenceData.PayrollCategories[HourlyWagesPayrollCategoryId].Description;

        /// <summary>The entitlement category the leave is taken from (0: none chosen).</summary>
        public int TempCategory
        {
            // A null entitlement id reads as 0, but writing 0 stores 0 and not null. For example,
            // a line with no entitlement shows 0, and setting it back to 0 leaves the id as 0.
            get { return BusinessObject.EntitlementPayrollCategoryId ?? 0; }
            set { BusinessObject.EntitlementPayrollCategoryId = value; OnPropertyChanged(nameof(TempCategory)); }
        }

        public decimal Hours
        {
            get { return BusinessObject.Hours; }
            set { BusinessObject.Hours = value; OnPropertyChanged(nameof(Hours)); }
        }

        public DateTime? StartDate
        {
            get { return BusinessObject.StartDate; }
            set { BusinessObject.StartDate = value; OnPropertyChanged(nameof(StartDate)); }
        }

        public DateTime? EndDate
        {
            get { return BusinessObject.EndDate; }
            set { BusinessObject.EndDate = value; OnPropertyChanged(nameof(EndDate)); }
        }

    }
}
