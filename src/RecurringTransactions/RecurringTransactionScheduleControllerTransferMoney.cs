/*
 * Specializes the generic recurring transaction schedule controller for transfer money, binding
 * the event, template, action, service and UI types. It supplies the template hooks: turning an
 * event into a template through the template service, reading and writing the template's
 * SaveChanges flag, and the label shown for the event id.
 */
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.LiveEvents;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.API.Services.Tasks;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Facade;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Framework.CustomEventManager;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.ControllersManager;
using VALNEVIK.Huxley.UI.Framework.Core;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.Tasks;
using VALNEVIK.Huxley.API.Services.EventTemplates;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions 
{
    public class RecurringTransactionScheduleControllerTransferMoney :
        RecurringTransactionScheduleControllerBase
        <ITransferMoneyEvent, ITransferMoneyEventTemplate, ITransferMoneyTemplateService,
                ICreateTransferMoneyFromTemplateAction, ICreateTransferMoneyFromTemplateActionService,
            IPromptUserToCreateTransferMoneyFromTemplateAction, IPromptUserToCreateTransferMoneyFromTemplateActionService,
            UIRecurringTransactionScheduleTransferMoney, UICreateTransferMoneyFromTemplateAction,
            UIPromptUserToCreateTransferMoneyFromTemplateAction>
    {
        #region Private Methods

        /// <summary>
        /// Hides the base Context with a typed view. It gives null when the context is not a
        /// TransferMoneyTemplateContext.
        /// </summary>
        private new TransferMoneyTemplateContext Context
        {
            get { return base.Context as TransferMoneyTemplateContext; }
        }

        #endregion

        #region Public Methods

        protected override ITransferMoneyEventTemplate CreateTemplateFromEvent(ITransferMoneyEvent ent)
        {
            return TemplateService.CreateTemplateFromEvent(ent);
        }

        /// <summary>
        /// Passes the template's stored flag through as a nullable for the base class.
        /// </summary>
        protected override bool? GetTemplateSaveChanges(ITransferMoneyEventTemplate t)
        {
            return t.SaveChanges;
        }

        /// <summary>
        /// The template takes a plain bool, so the nullable is unwrapped with Value; a null value
        /// throws.
        /// </summary>
        protected override void SetTemplateSaveChanges(ITransferMoneyEventTemplate t, bool? value)
        {
            t.SaveChanges = value.Value;
        }

        /// <summary>
        /// Returns the resource text used as the event id label for transfer money.
        /// </summary>
        public override string GetTemplateEventIdLabel()
        {
            return Languages.TransferMoney_EventId_Label;
        }

        #endregion
    }
}
