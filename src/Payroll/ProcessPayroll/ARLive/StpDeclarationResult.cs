/*
 * Holds the outcome of a declaration: a success flag, sender and notifier text, and any error
 * message.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class StpDeclarationResult
    {
        public bool Success { get; set; }

        public string AuthorisedSender { get; set; }

        public string NotifierType { get; set; }

        public string ErrorMessage { get; set; }
    }

}
