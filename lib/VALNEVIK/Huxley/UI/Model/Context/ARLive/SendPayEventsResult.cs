namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>Whether the pay events were all sent to the payroll reporting server.</summary>
    public class SendPayEventsResult
    {
        public bool IsSuccess { get; set; }
    }
}
