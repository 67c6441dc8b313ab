using System;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>Raised by a context when a call made for a screen failed, before the screen handles it.</summary>
    public class DecoratorFaultingArgs : EventArgs
    {
        public DecoratorFaultingArgs(Exception exception)
        {
            Exception = exception;
            FaultArgs = new DecoratorFaultArgs { Exception = exception };
        }

        public Exception Exception { get; }

        public DecoratorFaultArgs FaultArgs { get; }

        /// <summary>Set by a listener that handled the failure itself.</summary>
        public bool Cancel { get; set; }
    }
}
