/*
 * Presents a recorded employee pay for editing. Most properties write straight through to the
 * wrapped payment event and raise a change notice. The employee is injected from outside, and the
 * lines are wrapped once, on first use. The account is looked up by id in the shared Context on
 * each read, so it is null until a Context is attached. An edit to any line reaches listeners of
 * the pay through ForwardUIPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll
{
    /// <summary>A recorded pay as the pay employee screen shows it: the employee, the account paid from, the net pay and how it was paid.</summary>
    public class UIEmployeePaymentEvent : UIEntity<IEmployeePaymentEvent>
    {
        /// <summary>
        /// Set only by InjectEmployee; the payment event is never asked for its employee, so
        /// Employee and EmployeeName stay null until that method is called.
        /// </summary>
        private IEmployee _employee;
        /// <summary>
        /// Null until Lines is first read, then kept, so every later read returns the same wrappers
        /// and each wrapper's handler is hooked only once.
        /// </summary>
        private List<UIEmployeePaymentEventFinancialLine> _lines;

        public UIEmployeePaymentEvent()
        {
        }

        public UIEmployeePaymentEvent(IEmployeePaymentEvent businessObject) : base(businessObject)
        {
        }

        public string EventId
        {
            get { return BusinessObject.EventId; }
            set { BusinessObject.EventId = value; OnPropertyChanged(nameof(EventId)); }
        }

        public DateTime DateOccurred
        {
            get { return BusinessObject.PaymentDate; }
            set { BusinessObject.PaymentDate = value; OnPropertyChanged(nameof(DateOccurred)); }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        public string StatementText
        {
            get { return BusinessObject.StatementText; }
            set { BusinessObject.StatementText = value; OnPropertyChanged(nameof(StatementText)); }
        }

        /// <summary>
        /// Read-only here; the net pay comes from the payment event, and nothing in this wrapper
        /// changes it.
        /// </summary>
        public decimal? Amount => BusinessObject.Amount;

        public PaymentMethodEmployee PaymentMethod
        {
            get { return BusinessObject.PaymentMethod; }
            set { BusinessObject.PaymentMethod = value; OnPropertyChanged(nameof(PaymentMethod)); }
        }

        /// <summary>The account the pay was paid from.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                // Gives null when no Context is attached or the id is not found there. The Context
                // check runs first, so the lookup is never called on a null Context.
                return Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set
            {
                // Clearing the account stores 0, because AccountId on a pay takes no null.
                BusinessObject.AccountId = value?.Id ?? 0;
                OnPropertyChanged(nameof(Account));
            }
        }

        /// <summary>The employee paid.</summary>
        public IEmployee Employee => _employee;

        public string EmployeeName => _employee?.Name;

        public void InjectEmployee(object employee)
        {
            // The as-cast turns anything that is not an IEmployee, including null, into null
            // instead of throwing.
            _employee = employee as IEmployee;
            OnPropertyChanged(nameof(Employee));
        }

        /// <summary>The pay's lines; a change to one (the jobs it is allocated to) is a change to the pay.</summary>
        public IList<UIEmployeePaymentEventFinancialLine> Lines => _lines ?? (_lines = ((Data.EmployeePaymentEvent)BusinessObject).Lines.Select(l =>
        {
            // The wrapped object must be a Data.EmployeePaymentEvent, because the cast above
            // throws for any other type. Each line gets its own wrapper, subscribed to
            // ForwardUIPropertyChanged.
            var line = new UIEmployeePaymentEventFinancialLine(l);
            line.UIPropertyChanged += ForwardUIPropertyChanged;
            return line;
        }).ToList());

        public IDictionary<int, IEmployeePaymentEventAllocation> EmployeePaymentEventAllocations => BusinessObject.EmployeePaymentEventAllocations;

        public Guid PayRunId => BusinessObject.PayRunId;

        public StpPayRunStatus OriginalEventStpPayRunStatus => BusinessObject.OriginalEventStpPayRunStatus;

        public bool IsReversal => BusinessObject.IsReversal;
    }
}
