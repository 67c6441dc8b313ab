/*
 * Read-only view of one tax table line. The earnings threshold and both coefficients are read from
 * the wrapped line on each access, and no change notification is raised.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UITaxTableLine : UIObject<TaxTableLine>
    {
        public UITaxTableLine()
        {
        }

        public UITaxTableLine(TaxTableLine line) : base(line)
        {
        }

        public decimal EarningsLessThan => BusinessObject.EarningsLessThan;

        public decimal CoefficientA => BusinessObject.CoefficientA;

        public decimal CoefficientB => BusinessObject.CoefficientB;
    }
}
