/*
 * Decides whether a multiple activity slip list may continue when it has unsaved changes, asking
 * the user whether to save and running the supplied save callback if they agree.
 */
using System;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
    public class MultipleActivitySlipDirtySaveChangesAlert : IMultipleActivitySlipDirtySaveChangesAlert
    {
        private readonly IMessageBoxAlert _messageBox;

        public MultipleActivitySlipDirtySaveChangesAlert(IMessageBoxAlert messageBox)
        {
            _messageBox = messageBox;
        }

        public bool Handled(IMulitpleActivitySlipListController controller, Func<bool> performSave)
        {
            if (!controller.IsDirty)
            {
                return true;
            }

            // A clean controller passes at once; for a dirty one, No passes without saving, and
            // Yes passes only if performSave returns true.
            return _messageBox.Show(MessageBoxAlertType.Warning, "Do you wish to save changes to this activity slips?", MessageBoxAlertButtons.YesNo) != DialogResult.Yes || performSave();
        }
    }
}
