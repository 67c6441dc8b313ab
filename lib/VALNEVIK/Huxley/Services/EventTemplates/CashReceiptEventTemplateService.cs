/*
 * Keeps recurring cash receipt templates in the CashReceiptTemplate table, as the payment service
 * does for payments. A receipt becomes a template, and a template becomes a receipt, with lines
 * rebuilt by CopyLines each way. UpdateTemplate follows a CreateFromTemplateAction id to its
 * template and rewrites it only after the new receipt passes the checks. Validation calls
 * CashEventRules.Check with id 0, no number and today's date, so the account, lines, tax setting
 * and received amount decide the result. TemplateStore does the listing, duplicating, inserting
 * and updating, given the results of Validate.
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
    /// <summary>Recurring receipts kept in the company file; a recurring transaction names its template by id.</summary>
    public class CashReceiptEventTemplateService : ICashReceiptEventTemplateService
    {
        private readonly CompanyFileDatabase _database;

        public CashReceiptEventTemplateService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public ICashReceiptEventTemplate GetItemById(int id)
        {
            return _database.Copy(_database.Table<CashReceiptTemplate>().FirstOrDefault(t => t.Id == id));
        }

        public ICashReceiptEventTemplate CreateTemplateFromEvent(ICashReceiptEvent cashReceiptEvent)
        {
            // Returns an unsaved template whose lines are new objects, not the receipt's own.
            return new CashReceiptTemplate
            {
                Memo = cashReceiptEvent.Memo,
                AccountId = cashReceiptEvent.AccountId,
                CardId = cashReceiptEvent.CardId,
                CategoryId = cashReceiptEvent.CategoryId,
                IsTaxInclusive = cashReceiptEvent.IsTaxInclusive,
                ReceivedAmount = cashReceiptEvent.ReceivedAmount,
                Lines = CopyLines(cashReceiptEvent.Lines)
            };
        }

        /// <summary>The checks of a receipt other than its date and number: the account, the line accounts and the balance.</summary>
        public IEnumerable<IValidationResult> Validate(ICashReceiptEventTemplate template)
        {
            // Only ICashReceiptEventLine lines reach the check. Other kinds are skipped here and
            // in CopyLines alike.
            var lines = template.Lines.OfType<ICashReceiptEventLine>().Select(l => new CashEventLine(l.AccountId, l.TaxCodeId, l.Amount, l.Memo));
            return CashEventRules.Check(_database, 0, null, DateTime.Today, template.AccountId, lines, template.IsTaxInclusive, template.ReceivedAmount, Enumerable.Empty<KeyValuePair<int, string>>()).ToList();
        }

        public ICashReceiptEvent CreateEventFromTemplate(ICashReceiptEventTemplate template)
        {
            // Dated today with a fresh UID on every call, so each receipt made from a template is
            // a distinct event. It is not saved here.
            return new CashReceipt
            {
                DateOccurred = DateTime.Today,
                UID = Guid.NewGuid(),
                Memo = template.Memo,
                AccountId = template.AccountId,
                CardId = template.CardId,
                CategoryId = template.CategoryId,
                IsTaxInclusive = template.IsTaxInclusive,
                ReceivedAmount = template.ReceivedAmount,
                Lines = CopyLines(template.Lines)
            };
        }

        /// <summary>Gives the template of the recurring transaction the receipt's memo, accounts, amount and lines.</summary>
        public void UpdateTemplate(int actionId, ICashReceiptEvent cashReceiptEvent)
        {
            var action = _database.Table<CreateFromTemplateAction>().FirstOrDefault(a => a.Id == actionId);
            // With an unknown action id the predicate is always false, so no template is found and
            // the method returns without a change.
            var template = _database.Table<CashReceiptTemplate>().FirstOrDefault(t => action != null && t.Id == action.TemplateId);
            if (template == null)
            {
                return;
            }
            // Building a template from the receipt lets it pass through the same Validate that
            // stored templates use.
            var updated = CreateTemplateFromEvent(cashReceiptEvent);
            var results = Validate(updated).ToList();
            if (results.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyValidationException(results);
            }
            // Fields are copied one by one onto the stored template, so its id and any field not
            // set here stay as they were.
            template.Memo = updated.Memo;
            template.AccountId = updated.AccountId;
            template.CardId = updated.CardId;
            template.CategoryId = updated.CategoryId;
            template.IsTaxInclusive = updated.IsTaxInclusive;
            template.ReceivedAmount = updated.ReceivedAmount;
            template.Lines = updated.Lines;
            _database.Save();
        }

        private static IList<ICashReceiptEventLineBase> CopyLines(IEnumerable<ICashReceiptEventLineBase> lines)
        {
            // Rebuilds each ICashReceiptEventLine as a new CashReceiptLine carrying account, job,
            // tax code, memo and amount. Lines of any other kind are dropped, and a null list
            // throws.
            return lines.OfType<ICashReceiptEventLine>().Select(l => (ICashReceiptEventLineBase)new CashReceiptLine { AccountId = l.AccountId, JobId = l.JobId, TaxCodeId = l.TaxCodeId, Memo = l.Memo, Amount = l.Amount }).ToList();
        }

        public IEnumerable<ICashReceiptEventTemplate> GetAllItems() => TemplateStore.All<CashReceiptTemplate>(_database);

        public ICashReceiptEventTemplate GetNewItem() => new CashReceiptTemplate();

        public ICashReceiptEventTemplate GetNewItem(ICashReceiptEventTemplate template) => TemplateStore.Duplicate(_database, (CashReceiptTemplate)template);

        public ICashReceiptEventTemplate InsertItem(ICashReceiptEventTemplate item) => TemplateStore.Insert(_database, (CashReceiptTemplate)item, Validate(item));

        /// <summary>
        /// Validate runs once and its list goes both to results and to TemplateStore, so the caller
        /// and the store see the same checks.
        /// </summary>
        public ICashReceiptEventTemplate InsertItem(ICashReceiptEventTemplate item, out IEnumerable<IValidationResult> results) => TemplateStore.Insert(_database, (CashReceiptTemplate)item, results = Validate(item).ToList());

        public ICashReceiptEventTemplate UpdateItem(ICashReceiptEventTemplate item) => TemplateStore.Update(_database, (CashReceiptTemplate)item, Validate(item));

        public ICashReceiptEventTemplate UpdateItem(ICashReceiptEventTemplate item, out IEnumerable<IValidationResult> results) => TemplateStore.Update(_database, (CashReceiptTemplate)item, results = Validate(item).ToList());
    }
}
