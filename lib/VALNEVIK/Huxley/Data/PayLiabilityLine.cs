using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A line of a liability payment; its subclass tells what kind of liability it pays.</summary>
    public abstract class PayLiabilityLine : IPayLiabilityEventLineBase
    {
        public int PayrollCategoryId { get; set; }
        public decimal Amount { get; set; }
        public List<int> EmployeePaymentEventIds { get; set; } = new List<int>();
    }
}
