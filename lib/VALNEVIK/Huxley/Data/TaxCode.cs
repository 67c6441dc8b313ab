/*
 * A tax code serving as entity, summary and lookup: code, description, rate and code type, with an
 * optional linked card and optional collected and paid account ids.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class TaxCode : ITaxCode, ITaxCodeSummary, ITaxCodeLookup
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Code { get; set; }
        public string Description { get; set; }
        public decimal Rate { get; set; }
        public TaxCodeType CodeType { get; set; }
        public int? LinkedCardId { get; set; }
        public int? CollectedAccountId { get; set; }
        public int? PaidAccountId { get; set; }
    }
}
