/*
 * Presents a tax code record for editing: each setter writes to the wrapped ITaxCode and then
 * raises a change notice under its own name. An implicit conversion lets a tax code be used where
 * a lookup row is expected, and it carries the record's context over.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TaxCodes
{
    public class UITaxCode : UIEntity<ITaxCode>
    {
        public UITaxCode()
        {
        }

        public UITaxCode(ITaxCode businessObject) : base(businessObject)
        {
        }

        /// <summary>The code as a lookup row, for lines that choose among tax codes; none when the record cannot serve as one.</summary>
        public static implicit operator UITaxCodeLookup(UITaxCode taxCode)
        {
            // Works only when the wrapped record also implements ITaxCodeLookup. A null taxCode,
            // or a record without that interface, converts to null, so code that relies on the
            // conversion must allow for null.
            var lookup = taxCode?.BusinessObject as VALNEVIK.Huxley.Presentation.API.PresentationEntities.ITaxCodeLookup;
            if (lookup == null)
            {
                return null;
            }
            var uiLookup = new UITaxCodeLookup(lookup);
            // Copies the context only when there is one, so the lookup is left without a context
            // rather than given null.
            if (taxCode.Context != null)
            {
                uiLookup.SetContext(taxCode.Context);
            }
            return uiLookup;
        }

        /// <summary>Whether a new code has had the screen's defaults put in.</summary>
        public bool HasAppliedDefaults { get; set; }

        public string Code
        {
            get { return BusinessObject.Code; }
            set
            {
                BusinessObject.Code = value;
                OnPropertyChanged(nameof(Code));
            }
        }

        public string Description
        {
            get { return BusinessObject.Description; }
            set
            {
                BusinessObject.Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// The rate is written as given; no range check is made here.
        /// </summary>
        public decimal Rate
        {
            get { return BusinessObject.Rate; }
            set
            {
                BusinessObject.Rate = value;
                OnPropertyChanged(nameof(Rate));
            }
        }

        public TaxCodeType CodeType
        {
            get { return BusinessObject.CodeType; }
            set
            {
                BusinessObject.CodeType = value;
                OnPropertyChanged(nameof(CodeType));
            }
        }

        /// <summary>
        /// Only an id is kept; no card is looked up here, and null clears it.
        /// </summary>
        public int? LinkedCardId
        {
            get { return BusinessObject.LinkedCardId; }
            set
            {
                BusinessObject.LinkedCardId = value;
                OnPropertyChanged(nameof(LinkedCardId));
            }
        }

        /// <summary>
        /// Null means no account is set. Both account ids are written as given, without checking
        /// that the account exists.
        /// </summary>
        public int? CollectedAccountId
        {
            get { return BusinessObject.CollectedAccountId; }
            set
            {
                BusinessObject.CollectedAccountId = value;
                OnPropertyChanged(nameof(CollectedAccountId));
            }
        }

        public int? PaidAccountId
        {
            get { return BusinessObject.PaidAccountId; }
            set
            {
                BusinessObject.PaidAccountId = value;
                OnPropertyChanged(nameof(PaidAccountId));
            }
        }
    }
}
