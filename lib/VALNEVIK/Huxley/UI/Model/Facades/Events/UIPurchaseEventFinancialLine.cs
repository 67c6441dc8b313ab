using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A line of the purchase that posts an amount to an expense or inventory account.</summary>
    public class UIPurchaseEventFinancialLine : UIPurchaseEventLineBase, IUIFinancialLine, IUIFinancialLineAccount
    {
        public UIPurchaseEventFinancialLine(IPurchaseLineBase line) : base(line)
        {
        }

        UITaxCode IUIFinancialLine.TaxCode
        {
            get { return TaxCodeRecord; }
            set { TaxCodeRecord = value; }
        }
    }
}
