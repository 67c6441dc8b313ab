/*
 * The alias members equal a base member, so Critical, IconError and OKError all show the error
 * icon. OK, Message and Common have no icon of their own.
 */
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
        Alert = Exclamation,
        Critical = Error,
        InformationOK = Information,
        ErrorIcon = Error,
        WarningIcon = Warning,
        Confirmation = Question,
        YesNo = Question,
        OKError = Error,
    }
}
