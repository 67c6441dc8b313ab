/*
 * A read-only row of a tax code list that passes the id, code, description and rate straight
 * through from the wrapped summary. It raises no change notices, since nothing here can be set.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TaxCodes
{
    public class UITaxCodeSummary : UIObject<ITaxCodeSummary>
    {
        public UITaxCodeSummary()
        {
        }

        public UITaxCodeSummary(ITaxCodeSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;
        public string Code => BusinessObject.Code;
        public string Description => BusinessObject.Description;
        public decimal Rate => BusinessObject.Rate;
    }
}
