/*
 * Holds the two tax codes of a merge as facades and writes their underlying records into the
 * wrapped ITaxCodePair. Once both are set through these properties, the facade and the pair name
 * the same codes.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TaxCodes
{
    public class UITaxCodePair : UIObject<ITaxCodePair>
    {
        /// <summary>
        /// Cached facades that start null even when the wrapped pair already names codes, because
        /// the constructor does not build them from it.
        /// </summary>
        private UITaxCode _primaryTaxCode;
        private UITaxCode _secondaryTaxCode;

        public UITaxCodePair()
        {
        }

        public UITaxCodePair(ITaxCodePair pair) : base(pair)
        {
        }

        /// <summary>The tax code that is kept.</summary>
        public UITaxCode PrimaryTaxCode
        {
            get { return _primaryTaxCode; }
            set
            {
                _primaryTaxCode = value;
                BusinessObject.PrimaryTaxCode = value?.BusinessObject;
                OnPropertyChanged(nameof(PrimaryTaxCode));
            }
        }

        /// <summary>The tax code that is merged into the primary one and removed.</summary>
        public UITaxCode SecondaryTaxCode
        {
            get { return _secondaryTaxCode; }
            set
            {
                _secondaryTaxCode = value;
                BusinessObject.SecondaryTaxCode = value?.BusinessObject;
                OnPropertyChanged(nameof(SecondaryTaxCode));
            }
        }
    }
}
