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
        Common,
        Inquery = Question,
        IconError = Error,
        Info = Information,
        Success = Information,
        ErrorIcon = Error,
        WarningIcon = Warning,
        Alert = Exclamation,
        Confirmation = Question,
    }
}
