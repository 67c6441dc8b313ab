namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The journal a transaction belongs to, by its short code: general, disbursements, receipts, sales, purchases and inventory.</summary>
    public enum SourceJournalTypes
    {
        GJ,
        CD,
        CR,
        SJ,
        PJ,
        IJ
    }
}
