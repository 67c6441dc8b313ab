/*
 * How one version compares to another: no change, a minor or major upgrade, or a downgrade.
 */
namespace VALNEVIK.Huxley.VersionIndependent.Utilities.VersionManagement
{
    public enum VersionChangeType
    {
        None,
        MinorUpgrade,
        MajorUpgrade,
        Downgrade
    }
}
