/*
 * Wrapper over the advanced part of a pay run filter. Basis and status write straight through.
 * Each custom list value is stored on the filter only as its id and is rebuilt as a
 * UICustomListValue through the context on every read. ResetToDefaults goes through the public
 * setters, so each field it clears raises its own notification.
 */
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CustomLists;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>The advanced filters of a pay run: the employment basis and status, and the custom list values of the employees paid.</summary>
    public class UIPayRunAdvancedFilter : UIObject<IPayRunFilter>
    {
        public UIPayRunAdvancedFilter()
        {
        }

        public UIPayRunAdvancedFilter(IPayRunFilter filter) : base(filter)
        {
        }

        public PayrollEmploymentType EmploymentBasis
        {
            get { return BusinessObject.EmploymentBasis; }
            set { BusinessObject.EmploymentBasis = value; OnPropertyChanged(nameof(EmploymentBasis)); }
        }

        public PayrollEmploymentStatus EmploymentStatus
        {
            get { return BusinessObject.EmploymentStatus; }
            set { BusinessObject.EmploymentStatus = value; OnPropertyChanged(nameof(EmploymentStatus)); }
        }

        public UICustomListValue CustomList1Value
        {
            get { return CustomListValue(BusinessObject.CustomList1ValueId); }
            // Only the id is kept, and setting null clears it; reading back looks that id up
            // again.
            set { BusinessObject.CustomList1ValueId = value?.Id; OnPropertyChanged(nameof(CustomList1Value)); }
        }

        public UICustomListValue CustomList2Value
        {
            get { return CustomListValue(BusinessObject.CustomList2ValueId); }
            set { BusinessObject.CustomList2ValueId = value?.Id; OnPropertyChanged(nameof(CustomList2Value)); }
        }

        public UICustomListValue CustomList3Value
        {
            get { return CustomListValue(BusinessObject.CustomList3ValueId); }
            set { BusinessObject.CustomList3ValueId = value?.Id; OnPropertyChanged(nameof(CustomList3Value)); }
        }

        /// <summary>Any basis, any status and any custom list value.</summary>
        public void ResetToDefaults()
        {
            EmploymentBasis = PayrollEmploymentType.All;
            EmploymentStatus = PayrollEmploymentStatus.All;
            CustomList1Value = null;
            CustomList2Value = null;
            CustomList3Value = null;
        }

        /// <summary>
        /// Returns null when there is no id, no context or no matching reference object. For
        /// example, id 5 with no context returns null while the filter still holds 5.
        /// </summary>
        private UICustomListValue CustomListValue(int? id)
        {
            ICustomListValue value;
            return id.HasValue && Context != null && Context.TryGetReferenceObject(id.Value, out value) ? BuildUIObject<ICustomListValue, UICustomListValue>(value) : null;
        }
    }
}
