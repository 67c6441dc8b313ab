namespace VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox
{
    /// <summary>The picture a dialog shows beside its text.</summary>
    public enum MessageBoxImage
    {
        None,
        Information,
        Question,
        QestionWarning,
        Warning
    }
}
