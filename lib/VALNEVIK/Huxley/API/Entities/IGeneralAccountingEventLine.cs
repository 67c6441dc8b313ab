namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A line of a general journal: an amount debited, or credited, to an account.</summary>
    public interface IGeneralAccountingEventLine
    {
        int AccountId { get; set; }
        decimal Amount { get; set; }
        bool IsCredit { get; set; }
        string Memo { get; set; }
    }
}
