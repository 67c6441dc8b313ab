namespace VALNEVIK.Huxley.UI.Utilities
{
    public enum MessageBoxAlertButtons
    {
        OK,
        Ok = OK,
        OKCancel,
        OkCancel = OKCancel,
        YesNo,
        YesNoCancel,
        RetryCancel,
        Close
    }
}
