/*
 * Account, read-only amount and read-only tax figure of a sale line.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleEventLine
    {
        int? AccountId { get; set; }
        MutableAmount Amount { get; }
        decimal TaxTransaction { get; }
    }
}
