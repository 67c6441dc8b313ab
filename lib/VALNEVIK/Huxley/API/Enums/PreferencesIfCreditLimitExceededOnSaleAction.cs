namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>What a sale to a customer over their credit limit does; the screens name doing nothing two ways.</summary>
    public enum PreferencesIfCreditLimitExceededOnSaleAction
    {
        None,
        Warn,
        NeverAllow,
        Nothing = None,
        DontLimit = None
    }
}
