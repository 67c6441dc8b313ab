/*
 * A list of tax code facades built from the given ITaxCode records, with all list behaviour coming
 * from UIEntityList.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TaxCodes
{
    public class UITaxCodeList : UIEntityList<UITaxCode, ITaxCode>
    {
        public UITaxCodeList()
        {
        }

        public UITaxCodeList(IEnumerable<ITaxCode> taxCodes) : base(taxCodes)
        {
        }
    }
}
