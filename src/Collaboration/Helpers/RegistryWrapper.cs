/*
 * Wraps registry reads so that ClientVersionSupportHelper can be tested without a real registry.
 */
using System;
using Microsoft.Win32;

namespace VALNEVIK.Huxley.UI.Controllers.Collaboration.Helpers
{
    public class RegistryWrapper : IRegistryWrapper
    {
        public RegistryKey GetRegistrySubKey(RegistryKey registry, string subKeyName)
        {
            return registry.OpenSubKey(subKeyName);
        }

        public string[] GetRegistrySubKeyNames(RegistryKey key, string name)
        {
            // A missing key gives an empty array instead of null, so callers can check Length
            // directly.
            return key.OpenSubKey(name)?.GetSubKeyNames() ?? Array.Empty<string>();
        }
    }
}
