/*
 * The button sets an alert can ask for. Aliases such as Ok and OkOnly equal OK, so switches treat
 * them as that member.
 */
namespace VALNEVIK.Huxley.UI.Utilities
{
    public enum MessageBoxAlertButtons
    {
        None,
        OK,
        Ok = OK,
        OKCancel,
        OkCancel = OKCancel,
        OKCancelHelp,
        YesNo,
        YesNoCancel,
        RetryCancel,
        Close,
        Cancel,
        OkRetryCancelHelp,
        RetryNoCancel,
        YesNoCancelOr,
        ButtonOne,
        YesCancel,
        Retry,
        ContinueAbort,
        LearnMoreCancelClose,
        OkOnly = OK
    }
}
