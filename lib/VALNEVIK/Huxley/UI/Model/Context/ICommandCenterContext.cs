using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The Command Centre's context: its tiles load in the background while it may close.</summary>
    public interface ICommandCenterContext : IUIContext
    {
        bool IsDisposed { get; }
        T InitializeService<T>() where T : class, IServiceBase;
        bool? GetBoolFeatureSetting(Features feature);
        bool GetBoolFeatureSetting(Features feature, string setting, bool defaultValue);
    }
}
