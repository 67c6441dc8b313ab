/*
 * Carries an ABN lookup status and an accompanying message as event data; both values can be
 * changed after construction.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive
{
    using System;

    using VALNEVIK.Huxley.Utilities.ARLive.ABN;

    public class AbnEventArgs : EventArgs
    {
        public AbnEventArgs(AbnOnLineStatus abnStatus, string message)
        {
            ABNStatus = abnStatus;
            Message = message;
        }

        public AbnOnLineStatus ABNStatus { get; set; }

        public string Message { get; set; }
    }
}
