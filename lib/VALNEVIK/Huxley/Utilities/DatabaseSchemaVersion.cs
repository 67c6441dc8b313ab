using System;

namespace VALNEVIK.Huxley.Utilities
{
    /// <summary>The layout version of the company files this program writes.</summary>
    public static class DatabaseSchemaVersion
    {
        public static Version Current { get; } = new Version(1, 0);
    }
}
