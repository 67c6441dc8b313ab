/*
 * A tax table as offered in a lookup: its id, description and ChangeCtr.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.PresentationDomain.PresentationEntities.Lookups
{
    public class TaxTableLookup : ITaxTableLookup
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public int ChangeCtr { get; set; }
    }
}
