namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>How purchases are aged: by days since the purchase date, or by days overdue under the purchase's terms.</summary>
    public enum PayablesAgingMethod
    {
        Standard = 0,
        PastDue = 1,
        StandardBasedOnPODate = Standard,
        UsingPurchaseTerms = PastDue,
    }
}
