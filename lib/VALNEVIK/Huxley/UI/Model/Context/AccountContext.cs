using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.Utilities.Eventing;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The account detail screen's context: it remembers the account it last loaded, gives its
    /// registers of the last and the current financial year (a new register for each month with
    /// none), and saves the account with its changed registers.
    /// </summary>
    public class AccountContext : UIContext, IAccountContext, IUIContainerProcessContext
    {
        private int _accountId;

        public AccountContext(IUIContext context) : base(context)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        /// <summary>The stored account of that id in a container, or null when it is not stored.</summary>
        public IAccountContainer GetContainerObject(int accountId)
        {
            _accountId = accountId;
            var record = Database.Table<Data.Account>().FirstOrDefault(a => a.Id == accountId);
            return record == null ? null : Container(Database.Copy(record), record.ProfitSplitStatus);
        }

        /// <summary>The container of the account loaded last; a new account has no profit split part.</summary>
        public IAccountContainer GetContainerObject()
        {
            return GetContainerObject(_accountId) ?? Container(null, ProfitSplitStatus.None);
        }

        public IAccountContainer GetNewContainerObject()
        {
            _accountId = 0;
            return Container(CreateService<IAccountService>(false).GetNewItem(), ProfitSplitStatus.None);
        }

        public void ResetContainer()
        {
        }

        /// <summary>Has the screens put the account and its changed registers in a container, stops at errors, then saves them.</summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new AccountContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }

            var account = container.Account;
            if (account != null)
            {
                var accounts = CreateService<IAccountService>();
                account = account.IsNew ? accounts.InsertItem(account) : accounts.UpdateItem(account);
                _accountId = account.Id;
            }
            var registers = CreateService<IAccountRegisterService>();
            foreach (var register in container.AccountRegisters ?? new List<IAccountRegister>())
            {
                register.AccountId = register.AccountId == 0 ? _accountId : register.AccountId;
                if (register.IsNew)
                {
                    registers.InsertItem(register);
                }
                else
                {
                    registers.UpdateItem(register);
                }
            }
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = account };
        }

        /// <summary>
        /// The account with its registers from the start of the last financial year to the end of
        /// the current one, and the activity before them split at the conversion date.
        /// </summary>
        private IAccountContainer Container(IAccount account, ProfitSplitStatus profitSplitStatus)
        {
            var start = AccountingProperties.StartOfFinancialYear.AddYears(-1);
            var stored = account == null || account.IsNew ? new List<IAccountRegister>() : CreateService<IAccountRegisterService>(false).GetAccountRegisters(account.Id).ToList();
            var registers = Enumerable.Range(0, 24).Select(i => start.AddMonths(i)).Select(month =>
                stored.FirstOrDefault(r => r.Year == month.Year && r.Month == month.Month) ??
                new Data.AccountRegister { AccountId = account?.Id ?? 0, Year = month.Year, Month = month.Month }).ToList<IAccountRegister>();
            var before = stored.Where(r => new DateTime(r.Year, r.Month, 1) < start).ToList();
            var convert = AccountingProperties.ConvertDate;
            return new AccountContainer
            {
                Account = account,
                ProfitSplitStatus = profitSplitStatus,
                AccountRegisters = registers,
                PreConvertUnlistedValue = before.Where(r => new DateTime(r.Year, r.Month, 1) < convert).Sum(r => r.Activity + r.Adjustment),
                PostConvertUnlistedValue = before.Where(r => new DateTime(r.Year, r.Month, 1) >= convert).Sum(r => r.Activity + r.Adjustment)
            };
        }
    }
}
