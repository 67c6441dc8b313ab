/*
 * Lets the command center create services, read feature switches from the company or from the
 * application's appSettings, and report whether it has been disposed.
 */
using System;
using System.Configuration;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class CommandCenterContext : UIContext, ICommandCenterContext, IDisposable
    {
        public CommandCenterContext(IUIContext session) : base(session)
        {
        }

        public bool IsDisposed { get; private set; }

        public T InitializeService<T>() where T : class, IServiceBase
        {
            return CreateService<T>(false);
        }

        public bool? GetBoolFeatureSetting(Features feature)
        {
            // The result is nullable, so a feature with no company setting can be told apart from
            // one switched off.
            return FeatureIsEnabledForCompany(feature);
        }

        /// <summary>A feature's own setting, "Feature.Name.Setting" in the program's settings, or the default when not set.</summary>
        public bool GetBoolFeatureSetting(Features feature, string setting, bool defaultValue)
        {
            // A feature X with setting Y reads key Feature.X.Y. A missing key, or a value other
            // than true or false in any letter case, gives defaultValue.
            return bool.TryParse(ConfigurationManager.AppSettings["Feature." + feature + "." + setting], out var value) ? value : defaultValue;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
