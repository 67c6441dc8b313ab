/*
 * Warns before a multiple activity slip list is processed when a new or changed slip has a
 * chargeable activity but no job. With the company preference off, or no such slip, it passes at
 * once. Otherwise OK lets processing continue, while Cancel focuses the job cell of the first
 * offending row through the supplied callback and returns false so the caller stops.
 */
using System;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Utilities;
using BrightSword.SwissKnife;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
    public class MultipleActivitySlipNoJobAssignedAlert : IMultipleActivitySlipNoJobAssignedAlert
    {
        private readonly IMessageBoxAlert _messageBox;
        
        public MultipleActivitySlipNoJobAssignedAlert(IMessageBoxAlert messageBox)
        {
            _messageBox = messageBox;
        }

        public bool Handled(IUICompanyPreferences preferences, UIActivitySlipList dataList, Action<string,int> setFocusedGridCell)
        {
            if (!preferences.WarnTransactionNoJobAssigned)
            {
                return true;
            }

            // Stays -1 when no row qualifies; unchanged existing slips are skipped, and only the
            // first offending row is kept.
            var focusedRowIndex = -1;
            for (var index = 0; index < dataList.Count; index++)
            {
                var slip = dataList[index];
                if (!slip.IsNew && !slip.IsDirty) continue;
                
                if (slip.Activity != null && slip.Activity.IsChargeable && slip.JobId == null)
                {
                    focusedRowIndex = index;
                    break;
                }
            }

            if (focusedRowIndex < 0)
            {
                return true;
            }

            // Any answer other than Cancel lets processing go on despite the missing job.
            if (_messageBox.Show(MessageBoxAlertType.Warning, Languages.MultipleActivitySlip_Job_NotAssigned_All_Transaction, MessageBoxAlertButtons.OkCancel) != DialogResult.Cancel)
            {
                return true;
            }

            // Moves focus to the JobId column of the offending row so the user can enter a job.
            setFocusedGridCell(ObjectDescriber.GetName<UIActivitySlip, UIJobLookup>(slip => slip.JobId), focusedRowIndex);
            return false;
        }
    }
}
