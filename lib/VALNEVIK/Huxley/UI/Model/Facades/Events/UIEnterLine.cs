using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// A line of a sale or purchase being entered (a quote, order, invoice or bill): its tax at its tax code's rate, and that tax under its code as the tax
    /// information screen lists it. The sale's or purchase's service works the tax out again at the codes' rates recording it, so its tax information is shown only.
    /// </summary>
    public abstract class UIEnterLine<T> : UIObject<T>, IUITaxInfomationListItem where T : class
    {
        private UITaxTransactionComponent[] _taxComponents;

        protected UIEnterLine(T line) : base(line)
        {
        }

        /// <summary>The line's tax code as the full record.</summary>
        protected abstract UITaxCode LineTaxCode { get; }

        public abstract decimal TaxAmount { get; }

        /// <summary>The amount before tax.</summary>
        public abstract decimal NetAmount { get; }

        /// <summary>The tax on the line's amount at its code's rate.</summary>
        protected abstract decimal TaxAtRate { get; }

        /// <summary>Keeps the tax given as the line's.</summary>
        protected abstract void KeepTax(decimal tax);

        protected void CalculateTax()
        {
            KeepTax(TaxAtRate);
            _taxComponents = null;
        }

        /// <summary>The tax on the amount given at the line's code's rate: out of the amount when it includes tax, on top of it otherwise.</summary>
        protected decimal Tax(decimal amount, bool inclusive)
        {
            var rate = LineTaxCode?.BusinessObject.Rate ?? 0;
            return Math.Round(inclusive ? amount * rate / (100 + rate) : amount * rate / 100, 2);
        }

        /// <summary>The line's tax under its tax code, as the tax information screen lists it; none without a code.</summary>
        IEnumerable<UITaxTransactionComponent> IUITaxInfomationListItem.TaxComponents => LineTaxCode == null ? null : _taxComponents ?? (_taxComponents = new[] { new UITaxTransactionComponent(LineTaxCode, TaxAmount, NetAmount) });

        decimal IUITaxInfomationListItem.TaxableAmount => LineTaxCode == null ? 0 : NetAmount;

        void IUITaxInfomationListItem.CalculateTaxAmount()
        {
            CalculateTax();
            OnPropertyChanged(nameof(TaxAmount));
        }

        /// <summary>Keeps the tax of the line's component.</summary>
        void IUITaxInfomationListItem.CalculateTaxableAmount()
        {
            if (_taxComponents != null)
            {
                KeepTax(_taxComponents.Sum(c => c.Amount));
                OnPropertyChanged(nameof(TaxAmount));
            }
        }
    }
}
