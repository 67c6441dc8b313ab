/*
 * Reads the controller's entry parameters after initialisation and decides whether the form runs a
 * scheduled receive-money transaction or edits its template. All mode flags are reset first, and a
 * mode is set only when parameter 0 is a ReceiveMoney schedule and parameter 1 is a
 * ReceiveMoneyActionParameter. Scheduled mode keeps the schedule for later action-id lookups, and
 * template mode keeps its action id for loading by action. Both modes make the form exit on save.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public partial class ReceiveMoneyController
    {
        /// <summary>
        /// Action id of the template being edited. It is loaded by GetDataObject and passed to the
        /// container on save, and stays 0 outside template editing.
        /// </summary>
        private int _actionId;

        /// <summary>
        /// Id and event number of the record saved last, taken from the context after a successful
        /// save.
        /// </summary>
        private int? _lastCreatedId;
        private string _lastCreatedEventId;

        private IScheduleList _recurringSource;

        /// <summary>
        /// Flags are cleared before parameters are read, so a reused controller does not keep an
        /// earlier mode.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            MustExitOnSave = false;
            IsInRecurringMode = false;
            _recurringSource = null;
            IsInEditTemplateMode = false;

            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Count() >= 2)
                {
                    var source = EntInfo.Parameters[0] as IScheduleList;
                    // Parameter 1 becomes null unless it is boxed as the action parameter enum, so
                    // other parameter types fall through without a mode.
                    ReceiveMoneyActionParameter? parameter = EntInfo.Parameters[1] is ReceiveMoneyActionParameter
                                                  ? (ReceiveMoneyActionParameter?)EntInfo.Parameters[1]
                                                  : null;

                    if (source != null && parameter.HasValue && source.TemplateType == TemplateType.ReceiveMoney)
                    {
                        switch (parameter.Value)
                        {
                            case ReceiveMoneyActionParameter.ScheduledTransaction:
                                _recurringSource = source;
                                IsInRecurringMode = true;
                                MustExitOnSave = true;
                                break;
                            case ReceiveMoneyActionParameter.Actions:
                                _actionId = source.ActionId;
                                EditTemplateSource = source;
                                IsInEditTemplateMode = true;
                                MustExitOnSave = true;
                                break;
                        }
                    }
                }
            }
        }
    }
}
