/*
 * Base wrapper for one line of an employee's pay. Its description and STP categories come from the
 * payroll category found in the shared pay run reference data. They fall back to null or None when
 * the line has no category id, there is no reference data or the category is missing. Writing
 * hours or an amount stores the value on the line and sets a recalculation flag, and nothing in
 * this class clears that flag.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>
    /// A line of the pay employee screen: its payroll category, hours and amount. Hours or an
    /// amount the user types mark the line to have the pay worked out again from it.
    /// </summary>
    public class UIEmployeePaymentTemplateLineBase : UIObject<IEmployeePaymentTemplateLineBase>
    {
        /// <summary>
        /// Starts empty, and the setter turns null into empty, so readers never see null.
        /// </summary>
        private IEnumerable<IRichText> _warningRichTextMessage = Enumerable.Empty<IRichText>();
        private bool _displayWarningIcon;

        public UIEmployeePaymentTemplateLineBase()
        {
        }

        public UIEmployeePaymentTemplateLineBase(IEmployeePaymentTemplateLineBase line) : base(line)
        {
        }

        public IPayRunReferenceDataContainer ReferenceData { get; set; }

        private IPayrollCategoryProjection Category
        {
            get
            {
                IPayrollCategoryProjection category = null;
                // The id comes from an extension method on the line and can be null.
                var id = BusinessObject.GetPayrollCategoryIdFromEmployeePaymentTemplateLine();
                // Each read repeats the lookup; nothing is cached.
                return id.HasValue && ReferenceData != null && ReferenceData.PayrollCategories.TryGetValue(id.Value, out category) ? category : null;
            }
        }

        public string Description => Category?.Description;

        public STPCategory StpCategory => Category?.StpCategory ?? STPCategory.None;

        public STPCategory Stp2Category => Category?.Stp2Category ?? STPCategory.None;

        public bool PerformHoursRecalculation { get; set; }

        public bool PerformAmountRecalculation { get; set; }

        public decimal Hours
        {
            get { return BusinessObject.Hours; }
            set
            {
                BusinessObject.Hours = value;
                // The flag is set before the notification, so a change handler already sees which
                // value the user changed.
                PerformHoursRecalculation = true;
                OnPropertyChanged(nameof(Hours));
            }
        }

        public decimal Amount
        {
            get { return BusinessObject.Amount; }
            set
            {
                BusinessObject.Amount = value;
                // Set before notifying, as in Hours; it stays true until code outside this class
                // resets it.
                PerformAmountRecalculation = true;
                OnPropertyChanged(nameof(Amount));
            }
        }

        /// <summary>Shown when the hours take more leave than the employee has.</summary>
        public bool DisplayWarningIcon
        {
            get { return _displayWarningIcon; }
            set { _displayWarningIcon = value; OnPropertyChanged(nameof(DisplayWarningIcon)); }
        }

        public IEnumerable<IRichText> WarningRichTextMessage
        {
            get { return _warningRichTextMessage; }
            set { _warningRichTextMessage = value ?? Enumerable.Empty<IRichText>(); }
        }
    }
}
