namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>The kind of alert, which picks its icon.</summary>
    public enum MessageBoxAlertType
    {
        OK,
        Information,
        Warning,
        Error,
        Question,
        Message,
        Exclamation,
        IconError = Error,
        Info = Information
    }
}
