namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>How a company file's layout version stands to the one this program supports.</summary>
    public enum VersionCompare
    {
        Equal,
        Upgrade,
        Downgrade
    }
}
