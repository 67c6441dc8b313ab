/*
 * Employee card facade that adds payroll and payment details, each wrapped on first read and kept
 * until a new business object is injected. The payment details wrap the whole employee rather than
 * one part of it. The payment method and pay allocations read straight from the employee.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>An employee card: a card with payroll details.</summary>
    public class UIEmployee : UICard, IUIEntity<IEmployee>
    {
        private UIEmployeePayrollDetails _payrollDetails;
        private UIEmployeePaymentDetails _paymentDetails;

        public UIEmployee()
        {
        }

        public UIEmployee(IEmployee employee) : base(employee)
        {
        }

        IEmployee IUIObject<IEmployee>.BusinessObject => (IEmployee)BusinessObject;

        /// <summary>
        /// Forwards to the card-typed override, so the kept details are cleared by either route.
        /// </summary>
        void IUIObject<IEmployee>.InjectBusinessObject(IEmployee businessObject)
        {
            InjectBusinessObject(businessObject);
        }

        public override void InjectBusinessObject(ICard businessObject)
        {
            base.InjectBusinessObject(businessObject);
            _payrollDetails = null;
            _paymentDetails = null;
        }

        /// <summary>
        /// Null when the card is not an IEmployee; otherwise the int-keyed dictionary the employee
        /// returns.
        /// </summary>
        public IDictionary<int, IEmployeePayAllocation> PayAllocations => (BusinessObject as IEmployee)?.PayAllocations;

        public PayMethod PaymentMethod
        {
            // Casts with a hard cast: reading or setting this on a card that is not an IEmployee
            // throws an InvalidCastException.
            get { return ((IEmployee)BusinessObject).PaymentMethod; }
            set { ((IEmployee)BusinessObject).PaymentMethod = value; OnPropertyChanged(nameof(PaymentMethod)); }
        }

        /// <summary>How the employee is paid: the method and the bank accounts the pay goes to.</summary>
        public UIEmployeePaymentDetails PaymentDetails => _paymentDetails ?? (_paymentDetails = BuildUIObject<IEmployee, UIEmployeePaymentDetails>(BusinessObject as IEmployee));

        public UIEmployeePayrollDetails PayrollDetails => _payrollDetails ?? (_payrollDetails = BuildUIObject<IEmployeePayrollDetails, UIEmployeePayrollDetails>((BusinessObject as IEmployee)?.PayrollDetails));
    }
}
