using System.Windows.Forms;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>A message put to the user with the given buttons.</summary>
    public static class MessageBoxAlert
    {
        public static DialogResult Show(string text, string caption, MessageBoxAlertButtons buttons)
        {
            return MessageBox.Show(text, caption, buttons == MessageBoxAlertButtons.YesNo ? MessageBoxButtons.YesNo : MessageBoxButtons.OK);
        }
    }
}
