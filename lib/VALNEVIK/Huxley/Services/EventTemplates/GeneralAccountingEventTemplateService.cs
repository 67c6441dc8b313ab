/*
 * Keeps recurring general journal templates in the GeneralJournalTemplate table. Template, the
 * private lookup, follows a CreateFromTemplateAction id to its template. GetTemplate returns that
 * template through Copy, and UpdateTemplate changes it in place after checking. Lines move between
 * journals and templates only through JournalRules.Copy, and JournalRules.Check judges only the
 * lines. Listing, duplicating, inserting and updating go through TemplateStore with the results of
 * Validate.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.Services.EventTemplates
{
    /// <summary>Recurring general journals kept in the company file; a schedule's action names its template.</summary>
    public class GeneralAccountingEventTemplateService : IGeneralAccountingEventTemplateService
    {
        private readonly CompanyFileDatabase _database;

        public GeneralAccountingEventTemplateService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>The template the recurring action of that id records, or null when there is none.</summary>
        public IGeneralAccountingEventTemplate GetTemplate(int actionId)
        {
            return _database.Copy(Template(actionId));
        }

        public IGeneralAccountingEventTemplate CreateTemplateFromEvent(IGeneralAccountingEvent generalAccountingEvent)
        {
            // Returns an unsaved template with the journal's memo, tax setting and copied lines.
            // The journal's date is not kept.
            return new GeneralJournalTemplate
            {
                Memo = generalAccountingEvent.Memo,
                IsTaxInclusive = generalAccountingEvent.IsTaxInclusive,
                Lines = JournalRules.Copy(generalAccountingEvent.Lines)
            };
        }

        public IEnumerable<IValidationResult> Validate(IGeneralAccountingEventTemplate template)
        {
            // Only the lines are checked, so the memo and the tax setting can never make a
            // template fail.
            return JournalRules.Check(_database, template.Lines).ToList();
        }

        /// <summary>Gives the template of that action id the journal's memo, tax setting and lines.</summary>
        public void UpdateTemplate(int actionId, IGeneralAccountingEvent generalAccountingEvent)
        {
            var template = Template(actionId);
            if (template == null)
            {
                return;
            }
            // The journal becomes a template only so it can be checked. The stored template is
            // then changed from the journal itself.
            var results = Validate(CreateTemplateFromEvent(generalAccountingEvent)).ToList();
            if (results.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyValidationException(results);
            }
            // Nothing is written until every check has passed, so a failed update leaves the
            // template as it was.
            template.Memo = generalAccountingEvent.Memo;
            template.IsTaxInclusive = generalAccountingEvent.IsTaxInclusive;
            template.Lines = JournalRules.Copy(generalAccountingEvent.Lines);
            _database.Save();
        }

        public IGeneralAccountingEventTemplate GetItemById(int id) => _database.Copy(_database.Table<GeneralJournalTemplate>().FirstOrDefault(t => t.Id == id));

        private GeneralJournalTemplate Template(int actionId)
        {
            var action = _database.Table<CreateFromTemplateAction>().FirstOrDefault(a => a.Id == actionId);
            // A null action gives null without reading the template table. An action whose
            // TemplateId is absent from this table also gives null.
            return action == null ? null : _database.Table<GeneralJournalTemplate>().FirstOrDefault(t => t.Id == action.TemplateId);
        }

        /// <summary>A new, unsaved journal dated today with the template's memo, tax setting and lines.</summary>
        public IGeneralAccountingEvent CreateEventFromTemplate(IGeneralAccountingEventTemplate template)
        {
            // The number comes from the template only when UseCustomNumber is set, and otherwise
            // EventId stays null. The date comes from DateUtility.TodayForClient, not
            // DateTime.Today.
            return new GeneralJournal
            {
                DateOccurred = DateUtility.TodayForClient(),
                Memo = template.Memo,
                IsTaxInclusive = template.IsTaxInclusive,
                EventId = template.UseCustomNumber ? template.CustomNumber : null,
                UID = System.Guid.NewGuid(),
                Lines = JournalRules.Copy(template.Lines)
            };
        }

        public IEnumerable<IGeneralAccountingEventTemplate> GetAllItems() => TemplateStore.All<GeneralJournalTemplate>(_database);

        public IGeneralAccountingEventTemplate GetNewItem() => new GeneralJournalTemplate();

        public IGeneralAccountingEventTemplate GetNewItem(IGeneralAccountingEventTemplate template) => TemplateStore.Duplicate(_database, (GeneralJournalTemplate)template);

        public IGeneralAccountingEventTemplate InsertItem(IGeneralAccountingEventTemplate item) => TemplateStore.Insert(_database, (GeneralJournalTemplate)item, Validate(item));

        /// <summary>
        /// results is filled before the insert, so the caller sees exactly the list the store acted
        /// on.
        /// </summary>
        public IGeneralAccountingEventTemplate InsertItem(IGeneralAccountingEventTemplate item, out IEnumerable<IValidationResult> results) => TemplateStore.Insert(_database, (GeneralJournalTemplate)item, results = Validate(item).ToList());

        public IGeneralAccountingEventTemplate UpdateItem(IGeneralAccountingEventTemplate item) => TemplateStore.Update(_database, (GeneralJournalTemplate)item, Validate(item));

        public IGeneralAccountingEventTemplate UpdateItem(IGeneralAccountingEventTemplate item, out IEnumerable<IValidationResult> results) => TemplateStore.Update(_database, (GeneralJournalTemplate)item, results = Validate(item).ToList());
    }
}
