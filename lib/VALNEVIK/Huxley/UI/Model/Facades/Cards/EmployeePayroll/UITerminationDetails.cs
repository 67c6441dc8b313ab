/*
 * Facade over an employee's termination details entity. The termination date, which may be null,
 * and the termination method are read from the entity and written straight back to it. Each set
 * raises a change notice for that property, with no validation.
 */
using System;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UITerminationDetails : UIEntity<ITerminationDetails>
    {
        public UITerminationDetails()
        {
        }

        public UITerminationDetails(ITerminationDetails details) : base(details)
        {
        }

        public DateTime? TerminationDate
        {
            get { return BusinessObject.TerminationDate; }
            set { BusinessObject.TerminationDate = value; OnPropertyChanged(nameof(TerminationDate)); }
        }

        public EmployeeTerminationMethod TerminationMethod
        {
            get { return BusinessObject.TerminationMethod; }
            set { BusinessObject.TerminationMethod = value; OnPropertyChanged(nameof(TerminationMethod)); }
        }
    }
}
