namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>How a screen goes on after a service call of its context failed.</summary>
    public class DecoratorFaultArgs
    {
        public bool ForceCloseFormOnAbort { get; set; } = true;

        public System.Exception Exception { get; set; }

        public DecoratorFaultContinuationAction ContinuationAction { get; set; }
    }
}
