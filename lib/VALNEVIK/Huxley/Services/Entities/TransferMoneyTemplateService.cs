/*
 * Keeps recurring money transfers, each as a template that holds a TransferMoney built by Plain. A
 * schedule's CreateFromTemplateAction links to its template through TemplateId, and GetTemplate
 * and UpdateTemplate both follow that link from an action id. The same
 * TransferMoneyEventService.Check, on the two account ids and the amount, judges both Validate and
 * UpdateTemplate.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Recurring transfers: each template keeps a copy of the transfer it records again; a schedule's action names its template.</summary>
    public class TransferMoneyTemplateService : EventTemplateService<ITransferMoneyEventTemplate, TransferMoneyEventTemplate, ITransferMoneyEvent>, ITransferMoneyTemplateService
    {
        public TransferMoneyTemplateService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>The template the recurring action of that id records, or null when there is none.</summary>
        public ITransferMoneyEventTemplate GetTemplate(int actionId)
        {
            var action = Database.Table<CreateFromTemplateAction>().FirstOrDefault(a => a.Id == actionId);
            return action == null ? null : GetItemById(action.TemplateId);
        }

        public ITransferMoneyEventTemplate CreateTemplateFromEvent(ITransferMoneyEvent transferMoneyEvent)
        {
            // Only builds the template. It is not added to Records, so it must still be inserted
            // to be kept.
            return new TransferMoneyEventTemplate { Event = Plain(transferMoneyEvent) };
        }

        IEnumerable<IValidationResult> ITransferMoneyTemplateService.Validate(ITransferMoneyEventTemplate template)
        {
            // The template must be a TransferMoneyEventTemplate or the cast throws. A template
            // whose Event is not an ITransferMoneyEvent gives no results rather than an error.
            var transfer = ((TransferMoneyEventTemplate)template).Event as ITransferMoneyEvent;
            return transfer == null ? Enumerable.Empty<IValidationResult>() : TransferMoneyEventService.Check(Database, transfer.AccountFromId, transfer.AccountToId, transfer.Amount).ToList();
        }

        /// <summary>Gives the template of that action the transfer's accounts, amount and memo.</summary>
        public void UpdateTemplate(int actionId, ITransferMoneyEvent transferMoneyEvent)
        {
            var action = Database.Table<CreateFromTemplateAction>().FirstOrDefault(a => a.Id == actionId);
            // An unknown action id, or an action whose template is gone, makes the update return
            // without any change.
            var template = action == null ? null : Records.FirstOrDefault(t => t.Id == action.TemplateId);
            if (template == null)
            {
                return;
            }
            var errors = TransferMoneyEventService.Check(Database, transferMoneyEvent.AccountFromId, transferMoneyEvent.AccountToId, transferMoneyEvent.Amount).ToList();
            // Only Error severity stops the update. Warnings are not returned and the transfer is
            // stored anyway.
            if (errors.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyValidationException(errors);
            }
            template.Event = Plain(transferMoneyEvent);
            Database.Save();
        }

        /// <summary>
        /// Builds a new TransferMoney from just these five fields, so the template never holds the
        /// caller's event object.
        /// </summary>
        private static TransferMoney Plain(ITransferMoneyEvent transfer)
        {
            return new TransferMoney
            {
                TransferDate = transfer.TransferDate,
                Amount = transfer.Amount,
                Memo = transfer.Memo,
                AccountFromId = transfer.AccountFromId,
                AccountToId = transfer.AccountToId
            };
        }
    }
}
