/*
 * Shows a modal question dialog asking the user to confirm deleting a payment schedule, and
 * returns the DialogResult of the button chosen.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Sales;

using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox;
using VALNEVIK.Huxley.UI.Resources;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;

/// <summary>
/// Static utility for showing the delete payment schedule confirmation dialog.
/// </summary>
public class ScheduleDeleteDialogHelper
{
    public static DialogResult ShowDeletePaymentScheduleDialog()
    {
        string title = Languages.PartPayment_DeleteScheduleDialog_Title;
        List<BodyItem> bodyItems = [];

        bodyItems.Add(new BodyItem { Paragraph = Languages.PartPayment_DeleteScheduleDialog_Body });

        var buttons = new List<ModalDialogButton>();

        // Cancel returns DialogResult.Cancel and is flagged as the cancel button.
        buttons.Add(new ModalDialogButton { Text = Languages.MessageBoxAlert_Cancel, DialogResult = DialogResult.Cancel, IsCancelButton = true });
        // Delete returns DialogResult.OK and is the default button, so callers treat OK as
        // confirmation.
        buttons.Add(new ModalDialogButton { Text = Languages.PartPayment_DeleteScheduleDialog_Delete_Button, DialogResult = DialogResult.OK, IsDefaultButton = true });

        // The caller waits here until the dialog returns.
        return XMessageBox.ShowDialog(title, bodyItems, buttons, MessageBoxImage.Question);
    }
}
