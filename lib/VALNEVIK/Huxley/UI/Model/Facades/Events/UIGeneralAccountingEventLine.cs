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
                CalculateTaxAmount();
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
                CalculateTaxAmount();
                OnPropertyChanged(nameof(TaxCodeId));
            }
        }

        /// <summary>The tax of a credit line is collected, that of a debit line paid, as the journal posts it; a reversal's line as its original's.</summary>
        public bool IsCollected => BusinessObject.IsCollected ?? IsCredit;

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

        /// <summary>
        /// The line's tax: one component, for its tax code (codes keep no components of their own),
        /// of the tax kept on the line or else the tax at the code's rate, as the journal posts it.
        /// </summary>
        public UITaxTransaction TaxTransaction
        {
            get
            {
                ITaxCode taxCode;
                if (_taxTransaction == null && TaxCodeId.HasValue && Context != null && Context.TryGetReferenceObject(TaxCodeId.Value, out taxCode))
                {
                    var tax = BusinessObject.TaxAmount ?? System.Math.Round(IsTaxInclusive ? Amount * taxCode.Rate / (100 + taxCode.Rate) : Amount * taxCode.Rate / 100, 2);
                    _taxTransaction = new UITaxTransaction(new UITaxTransactionComponent(BuildUIObject<ITaxCode, UITaxCode>(taxCode), tax, IsTaxInclusive ? Amount - tax : Amount));
                }
                return _taxTransaction;
            }
        }

        public IEnumerable<UITaxTransactionComponent> TaxComponents => TaxTransaction?.Component;

        public decimal TaxableAmount => (IsCredit ? -1 : 1) * (TaxComponents?.Sum(c => c.TaxBasisAmount) ?? 0);

        /// <summary>Drops a tax set by hand, so the tax is worked out again at the code's rate.</summary>
        public void CalculateTaxAmount()
        {
            BusinessObject.TaxAmount = null;
            _taxTransaction = null;
        }

        /// <summary>Keeps the tax of the components on the line, and the amount taxed that follows from it.</summary>
        public void CalculateTaxableAmount()
        {
            if (TaxComponents == null)
            {
                return;
            }
            BusinessObject.TaxAmount = TaxComponents.Sum(c => c.Amount);
            foreach (var component in TaxComponents)
            {
                component.TaxBasisAmount = IsTaxInclusive ? Amount - BusinessObject.TaxAmount.Value : Amount;
            }
            OnPropertyChanged(nameof(TaxTransaction));
        }
    }
}
