using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.Entities;

namespace VALNEVIK.Huxley.Services.EventTemplates
{
    /// <summary>Recurring transfers kept in the company file under their action ids.</summary>
    public class TransferMoneyTemplateService : ITransferMoneyTemplateService
    {
        private readonly CompanyFileDatabase _database;

        public TransferMoneyTemplateService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public ITransferMoneyEventTemplate GetTemplate(int actionId)
        {
            return _database.Copy(_database.Table<TransferMoneyTemplate>().FirstOrDefault(t => t.Id == actionId));
        }

        public ITransferMoneyEventTemplate CreateTemplateFromEvent(ITransferMoneyEvent transferMoneyEvent)
        {
            return new TransferMoneyTemplate
            {
                Amount = transferMoneyEvent.Amount,
                Memo = transferMoneyEvent.Memo,
                AccountFromId = transferMoneyEvent.AccountFromId,
                AccountToId = transferMoneyEvent.AccountToId
            };
        }

        public IEnumerable<IValidationResult> Validate(ITransferMoneyEventTemplate template)
        {
            return TransferMoneyEventService.Check(_database, template.AccountFromId, template.AccountToId, template.Amount).ToList();
        }

        /// <summary>Gives the template of that action id the transfer's accounts, amount and memo.</summary>
        public void UpdateTemplate(int actionId, ITransferMoneyEvent transferMoneyEvent)
        {
            var template = _database.Table<TransferMoneyTemplate>().FirstOrDefault(t => t.Id == actionId);
            if (template == null)
            {
                return;
            }
            var results = Validate(CreateTemplateFromEvent(transferMoneyEvent)).ToList();
            if (results.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyValidationException(results);
            }
            template.Amount = transferMoneyEvent.Amount;
            template.Memo = transferMoneyEvent.Memo;
            template.AccountFromId = transferMoneyEvent.AccountFromId;
            template.AccountToId = transferMoneyEvent.AccountToId;
            _database.Save();
        }
    }
}
