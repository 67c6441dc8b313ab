using System;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>The pay run being processed: its payment date and pay period.</summary>
    public class UIPayRun : UIEntity<IPayRun>
    {
        public UIPayRun()
        {
        }

        public UIPayRun(IPayRun payRun) : base(payRun)
        {
        }

        public DateTime PaymentDate => BusinessObject.PaymentDate;

        public DateTime PayPeriodStart => BusinessObject.PayPeriodStart;

        public DateTime PayPeriodEnd => BusinessObject.PayPeriodEnd;

        /// <summary>The standard pay is paid unless the pay run pays only leave in advance.</summary>
        public bool IncludeStandardPay => BusinessObject.LeaveInAdvancePeriod == 0 || BusinessObject.StandardPayPeriod > 0;

        public string PaymentDateString => PaymentDate.ToShortDateString();

        public string PayPeriodStartString => PayPeriodStart.ToShortDateString();

        public string PayPeriodEndString => PayPeriodEnd.ToShortDateString();
    }
}
