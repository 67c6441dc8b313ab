/*
 * Lists all linked-account settings, looks one up by its setting type, and writes a list of
 * changed settings back. The service also validates them.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The company file's linked accounts.</summary>
    public interface IDefaultAccountSettingsService : IServiceBase, IValidator
    {
        IEnumerable<IDefaultAccountSetting> GetDefaultAccounts();
        IDefaultAccountSetting GetDefaultAccount(DefaultAccountSettingType settingType);
        void UpdateDefaultAccounts(IList<IDefaultAccountSetting> settings);
    }
}
