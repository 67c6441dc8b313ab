using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.Utilities.WinRegistry
{
    /// <summary>The versions of the program installed on this computer, as the installers record them.</summary>
    public interface IWinRegistryHelper
    {
        IEnumerable<Version> GetClientInstallerClientVersions(Version currentVersion);
        IEnumerable<Version> GetFullInstallerClientVersions(Version currentVersion);
    }
}
