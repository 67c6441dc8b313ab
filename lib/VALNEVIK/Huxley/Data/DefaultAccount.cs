/*
 * Pairs a default-account setting type with its account; AccountId is nullable, so a setting can
 * carry no account.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.Data
{
    public class DefaultAccount : IUIDefaultAccount, API.Entities.IDefaultAccountSetting
    {
        public DefaultAccountSettingType SettingType { get; set; }
        public int? AccountId { get; set; }
    }
}
