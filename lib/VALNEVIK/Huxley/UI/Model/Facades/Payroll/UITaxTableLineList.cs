/*
 * List facade typed for UITaxTableLine items over TaxTableLine values. UITaxTable creates it from
 * its table's lines.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UITaxTableLineList : UIObjectList<UITaxTableLine, TaxTableLine>
    {
        public UITaxTableLineList()
        {
        }

        public UITaxTableLineList(IEnumerable<TaxTableLine> lines) : base(lines)
        {
        }
    }
}
