/*
 * Describes one button of a modeless message: its text, the action it runs, and whether Enter
 * triggers it.
 */
using System;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox
{
    public class ModelessDialogButton
    {
        public string Text { get; set; }
        public Action Action { get; set; }
        public bool IsDefaultButton { get; set; }
    }
}
