using System;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>The saved pay run offered to be continued: its dates, and whether its payment date is in a locked period.</summary>
    public class LoadSavedPayRunParams
    {
        public LoadSavedPayRunParams(DateTime paymentDate, DateTime payPeriodStart, DateTime payPeriodEnd, bool inLockedPeriod)
        {
            PaymentDate = paymentDate;
            PayPeriodStart = payPeriodStart;
            PayPeriodEnd = payPeriodEnd;
            InLockedPeriod = inLockedPeriod;
        }

        public DateTime PaymentDate { get; }

        public DateTime PayPeriodStart { get; }

        public DateTime PayPeriodEnd { get; }

        public bool InLockedPeriod { get; }
    }
}
