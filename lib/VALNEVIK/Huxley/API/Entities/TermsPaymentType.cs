namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>When a card's invoices or bills fall due.</summary>
    public enum TermsPaymentType
    {
        None,
        PreExpiryDate,
        PostExpiryDate,
        RelativeDay,
        RelativeWeek,
        RelativeMonth,
        NetX,
        AfterCurrent,
        PreviousMonthXth,
        XthFollMonth,
        XthAfterCurrent
    }
}
