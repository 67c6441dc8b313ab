using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIGeneralAccountingEventLine : UIObject<IGeneralAccountingEventLine>, IUITaxInfomationListItem
    {
        private UITaxTransaction _taxTransaction;
        private bool _isTaxInclusive;

        public UIGeneralAccountingEventLine()
        {
        }

        public UIGeneralAccountingEventLine(IGeneralAccountingEventLine line) : base(line)
        {
        }

        public int AccountId
        {
            get { return BusinessObject.AccountId; }
            set
            {
                BusinessObject.AccountId = value;
                OnPropertyChanged(nameof(AccountId));
            }
        }

        public decimal Amount
        {
            get { return BusinessObject.Amount; }
            set
            {
                BusinessObject.Amount = value;
                _taxTransaction = null;
                OnPropertyChanged(nameof(Amount));
            }
        }

        public bool IsCredit
        {
            get { return BusinessObject.IsCredit; }
            set
            {
                BusinessObject.IsCredit = value;
                OnPropertyChanged(nameof(IsCredit));
            }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set
            {
                BusinessObject.Memo = value;
                OnPropertyChanged(nameof(Memo));
            }
        }

        public int? TaxCodeId
        {
            get { return BusinessObject.TaxCodeId; }
            set
            {
                BusinessObject.TaxCodeId = value;
                _taxTransaction = null;
                OnPropertyChanged(nameof(TaxCodeId));
            }
        }

        /// <summary>The tax of a credit line is collected, that of a debit line paid, as the journal posts it.</summary>
        public bool IsCollected => IsCredit;

        /// <summary>Whether the amount includes its tax, as the journal of the line says.</summary>
        public bool IsTaxInclusive
        {
            get { return _isTaxInclusive; }
            set
            {
                _taxTransaction = value == _isTaxInclusive ? _taxTransaction : null;
                _isTaxInclusive = value;
            }
        }

        /// <summary>The line's tax: one component, for its tax code (codes keep no components of their own).</summary>
        public UITaxTransaction TaxTransaction
        {
            get
            {
                if (_taxTransaction == null)
                {
                    CalculateTaxAmount();
                }
                return _taxTransaction;
            }
        }

        public IEnumerable<UITaxTransactionComponent> TaxComponents => TaxTransaction?.Component;

        public decimal TaxableAmount => (IsCredit ? -1 : 1) * (TaxComponents?.Sum(c => c.TaxBasisAmount) ?? 0);

        /// <summary>Works the tax out again from the tax code's rate, as the journal posts it.</summary>
        public void CalculateTaxAmount()
        {
            ITaxCode taxCode;
            _taxTransaction = null;
            if (TaxCodeId.HasValue && Context != null && Context.TryGetReferenceObject(TaxCodeId.Value, out taxCode))
            {
                var tax = System.Math.Round(IsTaxInclusive ? Amount * taxCode.Rate / (100 + taxCode.Rate) : Amount * taxCode.Rate / 100, 2);
                _taxTransaction = new UITaxTransaction(new UITaxTransactionComponent(BuildUIObject<ITaxCode, UITaxCode>(taxCode), tax, 0));
                CalculateTaxableAmount();
            }
        }

        /// <summary>The amount taxed, from the line's amount less the tax of its components when amounts include tax.</summary>
        public void CalculateTaxableAmount()
        {
            var tax = TaxComponents?.Sum(c => c.Amount) ?? 0;
            foreach (var component in TaxComponents ?? Enumerable.Empty<UITaxTransactionComponent>())
            {
                component.TaxBasisAmount = IsTaxInclusive ? Amount - tax : Amount;
            }
        }
    }
}
