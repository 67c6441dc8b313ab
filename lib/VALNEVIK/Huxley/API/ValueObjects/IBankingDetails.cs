namespace VALNEVIK.Huxley.API.ValueObjects
{
    /// <summary>The statement text lines sent with a bank payment.</summary>
    public interface IBankingDetails
    {
        string Detail1 { get; }
        string Detail2 { get; }
        string Detail3 { get; }
    }
}
