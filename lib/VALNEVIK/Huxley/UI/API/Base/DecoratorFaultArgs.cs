namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>How a screen goes on after a service call of its context failed.</summary>
    public class DecoratorFaultArgs
    {
        public bool ForceCloseFormOnAbort { get; set; } = true;

        public System.Exception Exception { get; set; }

        public DecoratorFaultContinuationAction ContinuationAction { get; set; }

        /// <summary>How many times the failed call has been tried again already.</summary>
        public int RetryAttempts { get; set; }

        public bool CallWasOnBackgroundThread { get; set; }

        /// <summary>The service type whose member was called.</summary>
        public System.Type DecoratedType { get; set; }

        /// <summary>The name of the service member that was called.</summary>
        public string SiteName { get; set; }
    }
}
