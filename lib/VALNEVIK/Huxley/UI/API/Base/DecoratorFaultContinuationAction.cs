namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>What happens to a failed service call: the screen's usual handling, give up (showing or not), retry, or cancel.</summary>
    public enum DecoratorFaultContinuationAction
    {
        Default,
        Abort,
        AbortUnitOfWork,
        SilentAbort,
        Retry,
        Cancel
    }
}
