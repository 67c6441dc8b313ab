using System.IO;

namespace VALNEVIK.Huxley.Utilities.FileSystem
{
    public static class SqlCeFileUtility
    {
        /// <summary>A folder on a drive of this computer: rooted, not a network (UNC) path and not on a network drive.</summary>
        public static bool IsLocalMachineNonUncPath(string directory)
        {
            if (string.IsNullOrEmpty(directory) || !Path.IsPathRooted(directory) || directory.StartsWith(@"\\"))
            {
                return false;
            }
            var root = Path.GetPathRoot(Path.GetFullPath(directory));
            return new DriveInfo(root).DriveType != DriveType.Network;
        }
    }
}
