namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised when single touch payroll reporting to the tax office fails.</summary>
    public class HuxleySingleTouchPayrollServiceException : HuxleyServiceException
    {
        public HuxleySingleTouchPayrollServiceException(string message) : base(ExceptionCodes.Unknown, message)
        {
        }
    }
}
