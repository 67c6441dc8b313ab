using System;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class PayRun : IPayRun
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public DateTime PaymentDate { get; set; }
        public DateTime PayPeriodStart { get; set; }
        public DateTime PayPeriodEnd { get; set; }
    }
}
