using System;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A line of an imported bank statement.</summary>
    public interface IBankStatementLine
    {
        DateTime Date { get; }
        decimal? Deposit { get; }
        decimal? Withdrawal { get; }
        string Description { get; }
        string Reference { get; }
    }
}
