/*
 * Describes one button of a modal message: its text, the result it returns, and whether Enter or
 * Escape triggers it.
 */
using System.Windows.Forms;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox
{
    public class ModalDialogButton
    {
        public string Text { get; set; }
        public DialogResult DialogResult { get; set; }
        public bool IsDefaultButton { get; set; }
        public bool IsCancelButton { get; set; }
    }
}
