namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    using System;
    /// <summary>
    /// Parameters for single touch payroll pre-pay run data validation
    /// </summary>
    public class SingleTouchPayrollDataValidationParams {
        /// <summary>
        /// payrun date
        /// </summary>
        public DateTime DateOccured { get; set; }
        /// <summary>
        /// payrun Day One Token
        /// </summary>
        public string AuthToken { get; set; }
        /// <summary>
        /// payrun Id
        /// </summary>
        public Guid PayRunId { get; set; }
        /// <summary>
        /// Is adjustment flag
        /// </summary>
        public bool IsAdjustment { get; set; }
    }
}
