using System;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities
{
    public static class VersionStringExtensions
    {
        /// <summary>Whether a version written as "major.minor" comes before another.</summary>
        public static bool VersionIsLessThan(this string version, string other)
        {
            return new Version(version) < new Version(other);
        }
    }
}
