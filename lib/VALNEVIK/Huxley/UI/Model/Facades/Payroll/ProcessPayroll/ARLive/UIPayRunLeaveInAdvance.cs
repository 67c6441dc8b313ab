/*
 * Wrapper over a pay run's leave-in-advance settings. The leave period and the standard pay period
 * write through with notifications. The payment frequency is kept only in this wrapper and never
 * reaches the wrapped settings.
 */
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>The leave in advance of a pay run being set up, with the pay run's frequency its periods are counted in.</summary>
    public class UIPayRunLeaveInAdvance : UIObject<IPayRunLeaveInAdvance>
    {
        /// <summary>
        /// Not part of IPayRunLeaveInAdvance; holds the enum's default value until it is set.
        /// </summary>
        private EmployeePaymentFrequency _paymentFrequency;

        public UIPayRunLeaveInAdvance()
        {
        }

        public UIPayRunLeaveInAdvance(IPayRunLeaveInAdvance leaveInAdvance) : base(leaveInAdvance)
        {
        }

        public EmployeePaymentFrequency PaymentFrequency
        {
            get { return _paymentFrequency; }
            set
            {
                _paymentFrequency = value;
                OnPropertyChanged(nameof(PaymentFrequency));
            }
        }

        /// <summary>
        /// UIPayRunParameters treats a value above 0 as leave paid in advance, and sets it to 0
        /// when that option is turned off.
        /// </summary>
        public int LeaveInAdvancePeriod
        {
            get { return BusinessObject.LeaveInAdvancePeriod; }
            set
            {
                BusinessObject.LeaveInAdvancePeriod = value;
                OnPropertyChanged(nameof(LeaveInAdvancePeriod));
            }
        }

        public int StandardPayPeriod
        {
            get { return BusinessObject.StandardPayPeriod; }
            set
            {
                BusinessObject.StandardPayPeriod = value;
                OnPropertyChanged(nameof(StandardPayPeriod));
            }
        }
    }
}
