/*
 * One Month's figures in a time billing task register: sales, cost of sales and units.
 */
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.Data
{
    public class TimeBillingTaskRegister : ITimeBillingTaskRegister
    {
        public int Month { get; set; }
        public decimal Sales { get; set; }
        public decimal CostOfSales { get; set; }
        public decimal Units { get; set; }
    }
}
