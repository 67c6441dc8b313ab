/*
 * Keeps recurring cash payment templates in the CashPaymentTemplate table. Templates are made from
 * payments, and payments from templates, with lines rebuilt each way by CopyLines. UpdateTemplate
 * follows a CreateFromTemplateAction to its template and rewrites it from a new payment once that
 * payment passes the checks. CashEventRules.Check is given id 0, no number and today's date, so
 * only the account, lines, tax setting and amount are judged. Listing, duplicating, inserting and
 * updating go through TemplateStore, which is handed the results of Validate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EventTemplates
{
    /// <summary>Recurring payments kept in the company file; a recurring transaction names its template by id.</summary>
    public class CashPaymentEventTemplateService : ICashPaymentEventTemplateService
    {
        private readonly CompanyFileDatabase _database;

        public CashPaymentEventTemplateService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public ICashPaymentEventTemplate GetItemById(int id)
        {
            return _database.Copy(_database.Table<CashPaymentTemplate>().FirstOrDefault(t => t.Id == id));
        }

        public ICashPaymentEventTemplate CreateTemplateFromEvent(ICashPaymentEvent cashPaymentEvent)
        {
            // Returns an unsaved template. CopyLines rebuilds the lines, so the payment's own line
            // objects are not shared.
            return new CashPaymentTemplate
            {
                Memo = cashPaymentEvent.Memo,
                AccountId = cashPaymentEvent.AccountId,
                CardId = cashPaymentEvent.CardId,
                CategoryId = cashPaymentEvent.CategoryId,
                IsTaxInclusive = cashPaymentEvent.IsTaxInclusive,
                PaidAmount = cashPaymentEvent.PaidAmount,
                Lines = CopyLines(cashPaymentEvent.Lines)
            };
        }

        /// <summary>The checks of a payment other than its date and number: the account, the line accounts and the balance.</summary>
        public IEnumerable<IValidationResult> Validate(ICashPaymentEventTemplate template)
        {
            // Lines that are not ICashPaymentEventLine are left out of the check, just as
            // CopyLines leaves them out of the template.
            var lines = template.Lines.OfType<ICashPaymentEventLine>().Select(l => new CashEventLine(l.AccountId, l.TaxCodeId, l.Amount, l.Memo));
            return CashEventRules.Check(_database, 0, null, DateTime.Today, template.AccountId, lines, template.IsTaxInclusive, template.PaidAmount, Enumerable.Empty<KeyValuePair<int, string>>()).ToList();
        }

        public ICashPaymentEvent CreateEventFromTemplate(ICashPaymentEventTemplate template)
        {
            // Each call gives a new UID and today's date, so two payments made from one template
            // are separate events. Nothing is saved here.
            return new CashPayment
            {
                DateOccurred = DateTime.Today,
                UID = Guid.NewGuid(),
                Memo = template.Memo,
                AccountId = template.AccountId,
                CardId = template.CardId,
                CategoryId = template.CategoryId,
                IsTaxInclusive = template.IsTaxInclusive,
                PaidAmount = template.PaidAmount,
                Lines = CopyLines(template.Lines)
            };
        }

        /// <summary>Gives the template of the recurring transaction the payment's memo, accounts, amount and lines.</summary>
        public void UpdateTemplate(int actionId, ICashPaymentEvent cashPaymentEvent)
        {
            var action = _database.Table<CreateFromTemplateAction>().FirstOrDefault(a => a.Id == actionId);
            // The action's null check is inside the predicate, so an unknown action id finds no
            // template and the update does nothing.
            var template = _database.Table<CashPaymentTemplate>().FirstOrDefault(t => action != null && t.Id == action.TemplateId);
            if (template == null)
            {
                return;
            }
            // The payment is turned into a template first, so it is checked exactly as a stored
            // template would be.
            var updated = CreateTemplateFromEvent(cashPaymentEvent);
            var results = Validate(updated).ToList();
            if (results.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyValidationException(results);
            }
            // Assigning field by field keeps the stored template's own id and every field not
            // listed below.
            template.Memo = updated.Memo;
            template.AccountId = updated.AccountId;
            template.CardId = updated.CardId;
            template.CategoryId = updated.CategoryId;
            template.IsTaxInclusive = updated.IsTaxInclusive;
            template.PaidAmount = updated.PaidAmount;
            template.Lines = updated.Lines;
            _database.Save();
        }

        private static IList<ICashPaymentEventLineBase> CopyLines(IEnumerable<ICashPaymentEventLineBase> lines)
        {
            // Keeps only ICashPaymentEventLine lines, each rebuilt as a new CashPaymentLine with
            // its account, job, tax code, memo and amount. Other line kinds are dropped, and a
            // null list throws.
            return lines.OfType<ICashPaymentEventLine>().Select(l => (ICashPaymentEventLineBase)new CashPaymentLine { AccountId = l.AccountId, JobId = l.JobId, TaxCodeId = l.TaxCodeId, Memo = l.Memo, Amount = l.Amount }).ToList();
        }

        public IEnumerable<ICashPaymentEventTemplate> GetAllItems() => TemplateStore.All<CashPaymentTemplate>(_database);

        public ICashPaymentEventTemplate GetNewItem() => new CashPaymentTemplate();

        public ICashPaymentEventTemplate GetNewItem(ICashPaymentEventTemplate template) => TemplateStore.Duplicate(_database, (CashPaymentTemplate)template);

        public ICashPaymentEventTemplate InsertItem(ICashPaymentEventTemplate item) => TemplateStore.Insert(_database, (CashPaymentTemplate)item, Validate(item));

        /// <summary>
        /// results is filled before Insert runs, so the caller sees the same checks that
        /// TemplateStore acted on.
        /// </summary>
        public ICashPaymentEventTemplate InsertItem(ICashPaymentEventTemplate item, out IEnumerable<IValidationResult> results) => TemplateStore.Insert(_database, (CashPaymentTemplate)item, results = Validate(item).ToList());

        public ICashPaymentEventTemplate UpdateItem(ICashPaymentEventTemplate item) => TemplateStore.Update(_database, (CashPaymentTemplate)item, Validate(item));

        public ICashPaymentEventTemplate UpdateItem(ICashPaymentEventTemplate item, out IEnumerable<IValidationResult> results) => TemplateStore.Update(_database, (CashPaymentTemplate)item, results = Validate(item).ToList());
    }
}
