using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A receive money line: the account the money is allocated to, the amount, tax code and memo.</summary>
    public class UICashPaymentEventLine : UIObject<ICashPaymentEventLineBase>, IUITaxInfomationListItem
    {
        private UICashPaymentEvent _parent;

        public UICashPaymentEventLine()
        {
        }

        public UICashPaymentEventLine(ICashPaymentEventLineBase line) : base(line)
        {
        }

        /// <summary>A line that a screen adds by itself (not typed by the user) when isAutomatic is true.</summary>
        public UICashPaymentEventLine(ICashPaymentEventLineBase line, bool isAutomatic) : base(line)
        {
            IsAutomatic = isAutomatic;
        }

        public bool IsAutomatic { get; }

        /// <summary>Whether the line was filled from an in-tray document's recognised text.</summary>
        public bool IsInTrayDataFillLine { get; set; }

        /// <summary>Whether the recognised text came from the recognition service rather than the document's own text.</summary>
        public bool IsPrefillFromAPI { get; set; }

        /// <summary>Whether the tax code was filled from the supplier's buying details.</summary>
        public bool HasPreFillTaxCode { get; set; }

        /// <summary>The amount read from an in-tray document, kept apart from what the user types later.</summary>
        public decimal? PrefillAmount { get; private set; }

        public void SetPrefillAmount(decimal amount)
        {
            PrefillAmount = amount;
            Amount = amount;
        }

        private ICashPaymentEventLine Line => BusinessObject as ICashPaymentEventLine;

        /// <summary>The payment the line belongs to; its tax setting decides the line's tax.</summary>
        public void InjectParentUIEvent(UICashPaymentEvent parent)
        {
            _parent = parent;
        }

        public UIAccount Account
        {
            get
            {
                IAccount account;
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set
            {
                BusinessObject.AccountId = value?.Id;
                OnPropertyChanged(nameof(Account));
            }
        }

        public decimal Amount
        {
            get { return BusinessObject.Amount; }
            set
            {
                BusinessObject.Amount = value;
                OnPropertyChanged(nameof(Amount));
                OnPropertyChanged(nameof(TaxAmount));
                _parent?.OnLinesChanged();
            }
        }

        /// <summary>The job the money is spent on, which its customer may be charged for on a sale.</summary>
        public UIJobLookup Job
        {
            get
            {
                IJobLookup job;
                return BusinessObject.JobId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.JobId.Value, out job) ? BuildUIObject<IJobLookup, UIJobLookup>(job) : null;
            }
            set { BusinessObject.JobId = value?.BusinessObject.Id; OnPropertyChanged(nameof(Job)); }
        }

        public UITaxCodeLookup TaxCode
        {
            get
            {
                ITaxCodeLookup lookup;
                return Line?.TaxCodeId != null && Context != null && Context.TryGetLookupObject(Line.TaxCodeId.Value, out lookup) ? BuildUIObject<ITaxCodeLookup, UITaxCodeLookup>(lookup) : null;
            }
            set
            {
                if (Line != null)
                {
                    Line.TaxCodeId = value?.BusinessObject.Id;
                }
                OnPropertyChanged(nameof(TaxCode));
                OnPropertyChanged(nameof(TaxAmount));
                _parent?.OnLinesChanged();
            }
        }

        public string Memo
        {
            get { return Line?.Memo; }
            set
            {
                if (Line != null)
                {
                    Line.Memo = value;
                }
                OnPropertyChanged(nameof(Memo));
            }
        }

        /// <summary>The tax in the amount when the payment's amounts include tax, or on top of it otherwise.</summary>
        public decimal TaxAmount
        {
            get
            {
                ITaxCode taxCode;
                if (Line?.TaxCodeId == null || Context == null || !Context.TryGetReferenceObject(Line.TaxCodeId.Value, out taxCode))
                {
                    return 0;
                }
                var inclusive = _parent == null || _parent.IsTaxInclusive;
                return System.Math.Round(inclusive ? Amount * taxCode.Rate / (100 + taxCode.Rate) : Amount * taxCode.Rate / 100, 2);
            }
        }

        /// <summary>The line's tax under its tax code, as the tax information screen lists it; none without a code.</summary>
        IEnumerable<UITaxTransactionComponent> IUITaxInfomationListItem.TaxComponents
        {
            get
            {
                ITaxCode taxCode;
                return Line?.TaxCodeId != null && Context != null && Context.TryGetReferenceObject(Line.TaxCodeId.Value, out taxCode)
                    ? new[] { new UITaxTransactionComponent(BuildUIObject<ITaxCode, UITaxCode>(taxCode), TaxAmount, ((IUITaxInfomationListItem)this).TaxableAmount) } : null;
            }
        }

        decimal IUITaxInfomationListItem.TaxableAmount => _parent == null || _parent.IsTaxInclusive ? Amount - TaxAmount : Amount;

        /// <summary>
        /// A spend money line keeps no tax of its own: its tax is its code's rate's, as the payment's service works it out recording it (so its tax information
        /// is shown only); worked out again, the payment's tax is its lines' anew.
        /// </summary>
        void IUITaxInfomationListItem.CalculateTaxAmount()
        {
            OnPropertyChanged(nameof(TaxAmount));
            _parent?.OnLinesChanged();
        }

        void IUITaxInfomationListItem.CalculateTaxableAmount()
        {
            ((IUITaxInfomationListItem)this).CalculateTaxAmount();
        }
    }
}
