/*
 * Two tax codes held as a primary and a secondary; either may be null.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class TaxCodePair : ITaxCodePair
    {
        public ITaxCode PrimaryTaxCode { get; set; }
        public ITaxCode SecondaryTaxCode { get; set; }
    }
}
