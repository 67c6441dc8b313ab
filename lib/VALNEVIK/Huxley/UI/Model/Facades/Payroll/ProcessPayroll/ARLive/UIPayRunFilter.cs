/*
 * Wrapper over the pay run filter that decides whom a run pays. The frequency, the
 * process-employee option and a single employee id write through to the filter with notifications.
 * SelectedEmployee maps that id to a card from the context's lookup data on each read.
 * UpdateAdvancedFilters copies the advanced fields from another filter without raising any
 * notification.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>Whom a pay run pays: all employees of a pay frequency, or the one chosen.</summary>
    public class UIPayRunFilter : UIObject<IPayRunFilter>
    {
        public UIPayRunFilter()
        {
        }

        public UIPayRunFilter(IPayRunFilter filter) : base(filter)
        {
        }

        public EmployeePaymentFrequency PaymentFrequency
        {
            get { return BusinessObject.PaymentFrequency; }
            set
            {
                BusinessObject.PaymentFrequency = value;
                OnPropertyChanged(nameof(PaymentFrequency));
            }
        }

        /// <summary>
        /// Held as an int; UIPayRunParameters compares it with ProcessEmployeeOption.Filtered cast
        /// to int.
        /// </summary>
        public int ProcessEmployeeOption
        {
            get { return BusinessObject.ProcessEmployeeOption; }
            set
            {
                BusinessObject.ProcessEmployeeOption = value;
                OnPropertyChanged(nameof(ProcessEmployeeOption));
            }
        }

        public int? EmployeeId
        {
            get { return BusinessObject.EmployeeId; }
            set
            {
                BusinessObject.EmployeeId = value;
                OnPropertyChanged(nameof(EmployeeId));
                // SelectedEmployee is derived from EmployeeId, so it is notified as well.
                OnPropertyChanged(nameof(SelectedEmployee));
            }
        }

        /// <summary>The employee chosen, looked up among the cards.</summary>
        public ICardLookup SelectedEmployee
        {
            get
            {
                IEnumerable<ICardLookup> cards;
                // Null when there is no id, no context, no lookup data or no card with that id.
                return EmployeeId.HasValue && Context != null && Context.TryGetLookupData(out cards) ? cards.FirstOrDefault(c => c.Id == EmployeeId.Value) : null;
            }
            // Goes through EmployeeId so both notifications fire; setting null clears the id.
            set { EmployeeId = value?.Id; }
        }

        /// <summary>Takes the advanced filters chosen: employment basis and status, and custom list values.</summary>
        public void UpdateAdvancedFilters(IPayRunFilter filter)
        {
            // Writes the business object directly, so no notifications are raised; the filter
            // passed is dereferenced and must not be null.
            BusinessObject.EmploymentBasis = filter.EmploymentBasis;
            BusinessObject.EmploymentStatus = filter.EmploymentStatus;
            BusinessObject.CustomList1ValueId = filter.CustomList1ValueId;
            BusinessObject.CustomList2ValueId = filter.CustomList2ValueId;
            BusinessObject.CustomList3ValueId = filter.CustomList3ValueId;
        }
    }
}
