/*
 * UI view of a tax table that passes its description through and wraps the table's lines in a list
 * facade.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UITaxTable : UIEntity<ITaxTable>
    {
        private UITaxTableLineList _lines;

        public UITaxTable()
        {
        }

        public UITaxTable(ITaxTable table) : base(table)
        {
        }

        public string Description => BusinessObject.Description;

        /// <summary>
        /// The list is built on the first read and cached, so every later read returns the same
        /// list object.
        /// </summary>
        public UITaxTableLineList Lines => _lines ?? (_lines = new UITaxTableLineList(BusinessObject.Lines));
    }
}
