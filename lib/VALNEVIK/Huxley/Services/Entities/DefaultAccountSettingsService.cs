using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The linked accounts, one stored row for each purpose that has an account.</summary>
    public class DefaultAccountSettingsService : IDefaultAccountSettingsService
    {
        private readonly CompanyFileDatabase _database;

        public DefaultAccountSettingsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IDefaultAccountSetting> GetDefaultAccounts()
        {
            return _database.Table<DefaultAccount>().Select(_database.Copy).ToList();
        }

        /// <summary>A linked account must be an account of the file that can be posted to (not a header).</summary>
        public IEnumerable<IValidationResult> Validate(object businessObject, IEnumerable<string> propertyNames)
        {
            var accountId = (businessObject as IDefaultAccountSetting)?.AccountId;
            var account = _database.Table<Account>().FirstOrDefault(a => a.Id == accountId);
            if (accountId.HasValue && (account == null || account.IsHeader))
            {
                yield return new ValidationResult(Severity.Error, nameof(IDefaultAccountSetting.AccountId), "A linked account must be an account that can be posted to.");
            }
        }

        /// <summary>The stored setting of that purpose, or an unsaved one with no account.</summary>
        public IDefaultAccountSetting GetDefaultAccount(DefaultAccountSettingType settingType)
        {
            return GetDefaultAccounts().FirstOrDefault(d => d.SettingType == settingType) ?? new DefaultAccount { SettingType = settingType };
        }

        /// <summary>Stores each setting over the one of the same purpose; a setting with no account removes it.</summary>
        public void UpdateDefaultAccounts(IList<IDefaultAccountSetting> settings)
        {
            var table = _database.Table<DefaultAccount>();
            foreach (var setting in settings)
            {
                var stored = table.Where(d => d.SettingType == setting.SettingType).ToList();
                foreach (var row in stored)
                {
                    table.Remove(row);
                }
                if (setting.AccountId.HasValue)
                {
                    table.Add(new DefaultAccount { SettingType = setting.SettingType, AccountId = setting.AccountId.Value });
                }
            }
            _database.Save();
        }
    }
}
