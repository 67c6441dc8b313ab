namespace VALNEVIK.Huxley.UI.Utilities
{
    public enum MessageBoxAlertButtons
    {
        OK,
        YesNo,
    }
}
