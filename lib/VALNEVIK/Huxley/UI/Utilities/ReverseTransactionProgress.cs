/*
 * Shows one non-modal please-wait window from a show call until the matching hide call. Both calls
 * share the static form field, so they belong on the thread that created the window.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>A small window asking the user to wait while a reversing transaction is built.</summary>
    public static class ReverseTransactionProgress
    {
        private static Form _pleaseWait;

        public static void ShowReverseTransactionPleaseWait()
        {
            // A second show while the window is open does nothing, so one hide closes it.
            if (_pleaseWait != null)
            {
                return;
            }
            _pleaseWait = new Form
            {
                Text = Application.ProductName,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterScreen,
                ControlBox = false,
                ShowInTaskbar = false,
                ClientSize = new Size(320, 60)
            };
            _pleaseWait.Controls.Add(new Label { Text = "Creating the reversing transaction. Please wait...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            _pleaseWait.Show();
        }

        public static void HideReverseTransactionPleaseWait()
        {
            // Clearing the field lets the next show build a fresh window. Hiding when nothing is
            // shown does nothing.
            _pleaseWait?.Close();
            _pleaseWait = null;
        }
    }
}
