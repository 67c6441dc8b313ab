using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace VALNEVIK.Huxley.Utilities.WinRegistry
{
    /// <summary>
    /// Each installer records an installed version as a subkey named by the version under
    /// HKEY_LOCAL_MACHINE\SOFTWARE\VALNEVIK\Huxley\&lt;installer&gt;. The running version is always
    /// among those answered.
    /// </summary>
    public class WinRegistryHelper : IWinRegistryHelper
    {
        private const string ProgramKey = @"SOFTWARE\VALNEVIK\Huxley\";

        public IEnumerable<Version> GetClientInstallerClientVersions(Version currentVersion) => InstalledVersions("ClientInstaller", currentVersion);

        public IEnumerable<Version> GetFullInstallerClientVersions(Version currentVersion) => InstalledVersions("FullInstaller", currentVersion);

        private static IEnumerable<Version> InstalledVersions(string installer, Version currentVersion)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(ProgramKey + installer))
            {
                var names = key?.GetSubKeyNames() ?? new string[0];
                return names.Select(n => Version.TryParse(n, out var v) ? v : null).Where(v => v != null).Concat(new[] { currentVersion }).Distinct().OrderBy(v => v).ToList();
            }
        }
    }
}
