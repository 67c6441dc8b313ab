namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>The colour of an alert's link.</summary>
    public enum MessageBoxAlertColor
    {
        Blue,
        Purple,
    }
}
