namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts.BusinessInsights
{
    /// <summary>A bar of the banking graph: a description and its total.</summary>
    public class UIBusinessInsightsBankAccountCreditCardGraphSummary
    {
        public UIBusinessInsightsBankAccountCreditCardGraphSummary(string description, decimal amount)
        {
            Description = description;
            Amount = amount;
        }

        public string Description { get; }

        public decimal Amount { get; }
    }
}
