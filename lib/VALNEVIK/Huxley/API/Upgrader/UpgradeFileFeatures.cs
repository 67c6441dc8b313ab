namespace VALNEVIK.Huxley.API.Upgrader
{
    /// <summary>The features an older-format company file uses, as the upgrader reports them.</summary>
    [System.Flags]
    public enum UpgradeFileFeatures
    {
    }
}
