namespace VALNEVIK.Huxley.UpgradeUtility.Multicurrency
{
    /// <summary>What a multicurrency scan of an older-format company file counts.</summary>
    public enum MulticurrencyReport
    {
        CorruptCurrencyCode
    }
}
