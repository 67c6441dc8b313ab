using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>A row of the pay run's employees: whom it pays, how, the net pay, and whether it is ticked to be recorded.</summary>
    public class UIEmployeePaymentTemplateSummary : UIObject<IEmployeePaymentTemplate>
    {
        private bool _checked;

        public UIEmployeePaymentTemplateSummary()
        {
        }

        public UIEmployeePaymentTemplateSummary(IEmployeePaymentTemplate template) : base(template)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                OnPropertyChanged(nameof(Checked));
            }
        }

        public int EmployeeId => BusinessObject.EmployeeId;

        public PaymentMethodEmployee PaymentMethod => BusinessObject.PaymentMethod;

        private ICardLookup Employee
        {
            get
            {
                IEnumerable<ICardLookup> cards;
                return Context != null && Context.TryGetLookupData(out cards) ? cards.FirstOrDefault(c => c.Id == EmployeeId) : null;
            }
        }

        /// <summary>Whether the employee's card is still in the company file.</summary>
        public bool IsEmployeeExist => Employee != null;

        public string CardName => Employee?.Name;

        public decimal NetAmount => PayCalculator.NetPay(BusinessObject.Lines);

        /// <summary>Tells the grid that the pay's figures have changed.</summary>
        public void UpdateGridLineChanges()
        {
            OnPropertyChanged(nameof(NetAmount));
            OnPropertyChanged(nameof(PaymentMethod));
        }
    }
}
