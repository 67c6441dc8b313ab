/*
 * Presents one line of a receive money entry to the screen. Each property reads or writes the
 * wrapped line object and raises change events for the values it affects. Account and tax code are
 * looked up in the context by their stored ids. The tax comes from the tax code's rate and the tax
 * setting of the receipt passed to InjectParentUIEvent.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A receive money line: the account the money is allocated to, the amount, tax code and memo.</summary>
    public class UICashReceiptEventLine : UIObject<ICashReceiptEventLineBase>
    {
        /// <summary>
        /// Stays null until InjectParentUIEvent is called; while it is null, TaxAmount treats the
        /// amount as including tax.
        /// </summary>
        private UICashReceiptEvent _parent;

        public UICashReceiptEventLine()
        {
        }

        public UICashReceiptEventLine(ICashReceiptEventLineBase line) : base(line)
        {
        }

        /// <summary>
        /// Null when the wrapped object is only the base line kind. TaxCode and Memo then read null
        /// and drop writes, though their change events still fire.
        /// </summary>
        private ICashReceiptEventLine Line => BusinessObject as ICashReceiptEventLine;

        /// <summary>The receipt the line belongs to; its tax setting decides the line's tax.</summary>
        public void InjectParentUIEvent(UICashReceiptEvent parent)
        {
            _parent = parent;
        }

        public UIAccount Account
        {
            get
            {
                IAccount account;
                // Null when no account id is set, no context is attached, or the context holds no
                // object for that id.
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
                // The tax is derived from the amount, so listeners of the tax are told as well.
                OnPropertyChanged(nameof(TaxAmount));
            }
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

        /// <summary>The tax in the amount when the receipt's amounts include tax, or on top of it otherwise.</summary>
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
                // Inclusive takes the tax out of the amount; exclusive adds it on top. With amount
                // 110 and rate 10, inclusive gives 110 × 10 / 110 = 10 and exclusive gives 11. The
                // result is rounded to cents using the default to-even midpoint rule.
                return System.Math.Round(inclusive ? Amount * taxCode.Rate / (100 + taxCode.Rate) : Amount * taxCode.Rate / 100, 2);
            }
        }
    }
}
