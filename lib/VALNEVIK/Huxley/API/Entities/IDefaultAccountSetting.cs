using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A linked account: the account the program posts to for one purpose.</summary>
    public interface IDefaultAccountSetting
    {
        DefaultAccountSettingType SettingType { get; set; }
        int? AccountId { get; set; }
    }
}
