/*
 * Wraps registry access: opening a named subkey and listing the subkey names under a key.
 */
using Microsoft.Win32;

namespace VALNEVIK.Huxley.UI.Controllers.Collaboration.Helpers
{
    public interface IRegistryWrapper
    {
        RegistryKey GetRegistrySubKey(RegistryKey registry, string subKeyName);
        string[] GetRegistrySubKeyNames(RegistryKey key, string name);
    }
}
