namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised when the single touch payroll readiness check cannot be done.</summary>
    public class HuxleySingleTouchPayrollReadinessCheckServiceException : HuxleyServiceException
    {
        public HuxleySingleTouchPayrollReadinessCheckServiceException(string message) : base(ExceptionCodes.Unknown, message)
        {
        }
    }
}
