namespace VALNEVIK.Huxley.VersionIndependent.Utilities.VersionManagement
{
    /// <summary>A release of the program, by major and minor number.</summary>
    public class HuxleyVersion
    {
        public HuxleyVersion(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }

        public int Major { get; }
        public int Minor { get; }

        /// <summary>What going from the other version to this one is.</summary>
        public VersionChangeType CompareVersion(HuxleyVersion other)
        {
            if (Major != other.Major)
            {
                return Major > other.Major ? VersionChangeType.MajorUpgrade : VersionChangeType.Downgrade;
            }
            if (Minor != other.Minor)
            {
                return Minor > other.Minor ? VersionChangeType.MinorUpgrade : VersionChangeType.Downgrade;
            }
            return VersionChangeType.None;
        }
    }
}
