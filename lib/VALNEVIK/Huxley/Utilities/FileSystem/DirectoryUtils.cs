using System;

namespace VALNEVIK.Huxley.Utilities.FileSystem
{
    public static class DirectoryUtils
    {
        /// <summary>The local path a file URI (such as an assembly's code base) names.</summary>
        public static string GetPathFromUri(string uri)
        {
            return new Uri(uri).LocalPath;
        }
    }
}
