/*
 * A read-only view of a tax code lookup row that exposes its id, code and description straight
 * from the wrapped record. It is also what a UITaxCode converts to.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TaxCodes
{
    public class UITaxCodeLookup : UIObject<ITaxCodeLookup>
    {
        public UITaxCodeLookup()
        {
        }

        public UITaxCodeLookup(ITaxCodeLookup lookup) : base(lookup)
        {
        }

        public int Id => BusinessObject.Id;

        public string Code => BusinessObject.Code;

        public string Description => BusinessObject.Description;
    }
}
