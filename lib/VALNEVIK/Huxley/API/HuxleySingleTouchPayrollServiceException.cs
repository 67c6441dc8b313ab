namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised when single touch payroll reporting to the tax office fails.</summary>
    public class HuxleySingleTouchPayrollServiceException : HuxleyServiceException
    {
        public HuxleySingleTouchPayrollServiceException(string message) : base(ExceptionCodes.Unknown, message)
        {
        }

        /// <summary>What the reporting server found wrong with what was sent, when it says.</summary>
        public Payroll.ValidationCodes? ExceptionCode { get; set; }
    }
}
