/*
 * Contract for a tax code: its code, description, rate and type, an optional linked card, and the
 * optional collected and paid accounts.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ITaxCode : IAggregateRoot
    {
        string Code { get; set; }
        string Description { get; set; }
        decimal Rate { get; set; }
        TaxCodeType CodeType { get; set; }
        int? LinkedCardId { get; set; }
        int? CollectedAccountId { get; set; }
        int? PaidAccountId { get; set; }
    }
}
