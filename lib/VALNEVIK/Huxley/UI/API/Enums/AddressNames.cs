namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>Which of a card's addresses a payment is made out to.</summary>
    public enum AddressNames
    {
        Unknown,
        Select,
        ChequeName,
        CompanyPCash,
        FromThisCopy,
        IntWorkStreet
    }
}
