using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>An account linked to one purpose of the company file.</summary>
    public interface IUIDefaultAccount
    {
        DefaultAccountSettingType SettingType { get; }
        int? AccountId { get; }
    }
}
