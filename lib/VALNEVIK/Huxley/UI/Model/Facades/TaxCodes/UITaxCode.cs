using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TaxCodes
{
    public class UITaxCode : UIEntity<ITaxCode>
    {
        public UITaxCode()
        {
        }

        public UITaxCode(ITaxCode businessObject) : base(businessObject)
        {
        }
    }
}
