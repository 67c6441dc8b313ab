/*
 * One share of an employee's pay: an amount, how it is allocated, and banking details, which start
 * as a fresh instance.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.Data
{
    public class PayAllocation : IEmployeePayAllocation
    {
        public decimal AllocationAmount { get; set; }
        public AllocationType AllocationType { get; set; }
        public IBankingDetails BankingDetails { get; set; } = new BankingDetails();
    }
}
