namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A line of a general journal: an amount debited, or credited, to an account, and the tax code it is taxed under.</summary>
    public interface IGeneralAccountingEventLine
    {
        int AccountId { get; set; }
        decimal Amount { get; set; }
        bool IsCredit { get; set; }
        string Memo { get; set; }
        int? TaxCodeId { get; set; }
        /// <summary>The line's tax when set by hand; worked out from the tax code's rate when null.</summary>
        decimal? TaxAmount { get; set; }
        /// <summary>Whether the line's tax is collected rather than paid: a reversal's line keeps its original's; by the line's side when null.</summary>
        bool? IsCollected { get; set; }
    }
}
