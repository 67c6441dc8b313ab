/*
 * Lists the pictures a message can show; XMessageBox gives Question, Warning and QestionWarning
 * their own icons.
 */
namespace VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox
{
    /// <summary>The picture a message shows.</summary>
    public enum MessageBoxImage
    {
        Information,
        Question,
        QestionWarning,
        Warning,
        SecureInvoicingNonExpired,
        TapToPayOnboarding
    }
}
