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
    }
}
