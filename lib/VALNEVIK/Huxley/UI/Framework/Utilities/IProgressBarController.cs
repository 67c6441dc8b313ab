namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>A screen whose work runs under a progress bar.</summary>
    public interface IProgressBarController
    {
        bool IsCancelSupported { get; }
        void StartProcess();
        void CancelProcess();
        event PercentCompletedEventHandler PercentComplete;
    }
}
