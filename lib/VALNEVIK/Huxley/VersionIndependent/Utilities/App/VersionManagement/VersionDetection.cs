using System;
using System.IO;
using System.Linq;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.App.VersionManagement
{
    /// <summary>Finds where other versions of the program are installed: folders named "Huxley &lt;major&gt;.&lt;minor&gt;" beside this one.</summary>
    public class VersionDetection
    {
        /// <summary>The folder of the newest installed version up to the given one, or null; the region is part of the folder name when not 0.</summary>
        public string FindHuxleyClientInstallLocationByVersion(Version maxVersion, int complianceRegion)
        {
            var programs = Path.GetDirectoryName(Path.GetDirectoryName(typeof(VersionDetection).Assembly.Location));
            if (programs == null || !Directory.Exists(programs))
            {
                return null;
            }
            return Directory.EnumerateDirectories(programs, "Huxley *")
                .Select(d => new { Path = d, Name = Path.GetFileName(d).Substring("Huxley ".Length).Split(' ') })
                .Where(d => Version.TryParse(d.Name[0], out var v) && v <= maxVersion && (complianceRegion == 0 || d.Name.Length < 2 || d.Name[1] == complianceRegion.ToString()))
                .OrderByDescending(d => Version.Parse(d.Name[0]))
                .Select(d => d.Path)
                .FirstOrDefault();
        }
    }
}
