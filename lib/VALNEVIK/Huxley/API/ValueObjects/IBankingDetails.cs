namespace VALNEVIK.Huxley.API.ValueObjects
{
    /// <summary>A bank account paid into, and the statement text lines sent with a bank payment.</summary>
    public interface IBankingDetails
    {
        string AccountName { get; set; }
        string ABAAccountNumber { get; set; }
        string AccountNumber { get; set; }
        string BankNumber { get; set; }
        string Detail1 { get; set; }
        string Detail2 { get; set; }
        string Detail3 { get; set; }
    }
}
