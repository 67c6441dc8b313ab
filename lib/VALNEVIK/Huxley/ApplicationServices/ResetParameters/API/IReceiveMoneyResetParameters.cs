namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters.API
{
    /// <summary>What a new receipt starts from: the recurring action it comes from (0 for none) and the account it goes into.</summary>
    public interface IReceiveMoneyResetParameters
    {
        int ActionId { get; set; }
        int? AccountId { get; set; }
    }
}
