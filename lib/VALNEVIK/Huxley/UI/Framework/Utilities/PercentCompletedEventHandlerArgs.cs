
namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>How far a task on a progress bar has come, and its name.</summary>
    public class PercentCompletedEventHandlerArgs : System.EventArgs
    {
        public decimal Completed { get; set; }
        public string TaskName { get; set; }
    }
}
