namespace VALNEVIK.Huxley.MsOffice.Integration.OutlookSync
{
    /// <summary>What a synchronisation does with a card and its contact when their details differ.</summary>
    public enum SyncUpdateRules
    {
        /// <summary>The card's details are written to the contact.</summary>
        AtoO,
        /// <summary>The contact's details are written to the card.</summary>
        OtoA,
        /// <summary>Neither is changed; the pair is logged as skipped.</summary>
        DoNotUpdate
    }
}
