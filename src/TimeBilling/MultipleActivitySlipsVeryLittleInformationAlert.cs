/*
 * Checks the new or changed slips in a multiple activity slip list for a zero unit count, or a
 * chargeable activity with a zero rate, and stops at the first such row. If none is found it
 * passes. Otherwise the user is warned: Yes accepts the slips as they are, while any other answer
 * returns false after focusing the cell to fix. A zero rate is focused before a zero unit count
 * when a row has both, e.g. a chargeable slip with rate 0 and unit count 0 gets the Rate cell.
 */
using System;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Resources;
using BrightSword.SwissKnife;
using VALNEVIK.Huxley.Utilities.Common;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
    public class MultipleActivitySlipsVeryLittleInformationAlert : IMultipleActivitySlipsVeryLittleInformationAlert
    {
        private readonly IMessageBoxAlert _messageBoxAlert;
        
        public MultipleActivitySlipsVeryLittleInformationAlert(IMessageBoxAlert messageBoxAlert)
        {
            _messageBoxAlert = messageBoxAlert;
        }

        public bool Handled(UIActivitySlipList dataList, Action<string,int> setFocusedGridCell)
        {
            // A zero rate counts only for chargeable activities; a slip without an activity never
            // fails this test.
            Func<UIActivitySlip, bool> IsRateInvalid = delegate(UIActivitySlip slip)
            {
                return slip.Activity != null
                       && slip.Activity.IsChargeable
                       && slip.Rate == 0;
            };

            var focusedRowIndex = -1;
            for (var index = 0; index < dataList.Count; index++)
            {
                var slip = dataList[index];
                if (!slip.IsNew && !slip.IsDirty) continue;
                
                // Unchanged existing slips are skipped; the first row with zero units or an
                // invalid rate is kept.
                if (slip.UnitCount == 0 || IsRateInvalid(slip))
                {
                    focusedRowIndex = index;
                    break;
                }
            }

            if (focusedRowIndex < 0)
            {
                return true;
            }

            // Yes lets the slips through as they are.
            if (_messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.ActivitySlip_Transcation_Message, MessageBoxAlertButtons.YesNo) == DialogResult.Yes)
            {
                return true;
            }

            if (IsRateInvalid(dataList[focusedRowIndex]))
            {
                setFocusedGridCell(ObjectDescriber.GetName<UIActivitySlip, decimal>(slip => slip.Rate), focusedRowIndex);
                return false;
            }

            if (dataList[focusedRowIndex].UnitCount == 0)
            {
                setFocusedGridCell(ObjectDescriber.GetName<UIActivitySlip, decimal>(slip => slip.UnitCount), focusedRowIndex);
                return false;
            }

            // Both checks have already been covered, so a declined warning always ends here or
            // above with false.
            return false;
        }
    }
}
