namespace VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox
{
    /// <summary>The picture shown beside a message.</summary>
    public enum MessageBoxImage
    {
        None,
        Information,
        Question,
        QestionWarning,
        Warning
    }
}
