using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>One tax code's row of the tax information screen: the amount taxed, the amount with tax and the tax.</summary>
    public class UITaxInfomation
    {
        private decimal _taxAmount;

        public UITaxInfomation(UITaxCode taxCode)
        {
            Code = taxCode.Code;
            Description = taxCode.Description;
            Rate = taxCode.Rate;
        }

        public string Code { get; }
        public string Description { get; }
        public decimal Rate { get; }
        public decimal TaxableAmount { get; private set; }
        public decimal Amount { get; private set; }

        /// <summary>The tax; a tax changed by the user marks the row to be spread back over the lines.</summary>
        public decimal TaxAmount
        {
            get { return _taxAmount; }
            set
            {
                _taxAmount = value;
                IsDirty = true;
            }
        }

        /// <summary>Whether the tax was changed; no column of the screen's rows.</summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsDirty { get; set; }

        public void ZeroOutTaxAmount()
        {
            _taxAmount = 0;
        }

        public void AppendAmounts(decimal taxableAmount, decimal amount, decimal taxAmount)
        {
            TaxableAmount += taxableAmount;
            Amount += amount;
            _taxAmount += taxAmount;
        }
    }
}
