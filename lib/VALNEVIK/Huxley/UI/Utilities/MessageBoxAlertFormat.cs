namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>How the link of an alert is shown.</summary>
    public enum MessageBoxAlertFormat
    {
        Plain,
        UnderLinedAndColored,
    }
}
