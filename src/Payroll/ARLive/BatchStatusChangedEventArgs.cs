using System;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive
{
    /// <summary>
    /// Event arguments for BatchStatusChanged 
    /// </summary>
    public class BatchStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Text of the status to set to
        /// </summary>
        public String StatusText { get; set; }
    }
}
