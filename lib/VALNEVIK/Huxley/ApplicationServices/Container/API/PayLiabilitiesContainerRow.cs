using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A liability chosen to be paid: its category (and employee, for superannuation) and the recorded pays that accrued it.</summary>
    public class PayLiabilitiesContainerRow
    {
        public List<int> ListOfEmployeePaymentsId { get; set; }
        public int CardId { get; set; }
        public PayLiabilityType LiabilityType { get; set; }
        public SuperannuationType SuperannuationType { get; set; }
        public int PayrollCategoryId { get; set; }
    }
}
