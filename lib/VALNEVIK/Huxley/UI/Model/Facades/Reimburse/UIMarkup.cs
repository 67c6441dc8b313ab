/*
 * Edits a markup's settings, which are held in an IMarkup business object. Every setter writes
 * straight through to BusinessObject and then raises a change notification, so bound views see
 * every edit. Copy reuses those setters to take over another markup's settings.
 */
using VALNEVIK.Huxley.UI.Common.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Reimburse
{
    /// <summary>The markup settings of the reimburse screens; a new one starts blank.</summary>
    public class UIMarkup : UIObject<IMarkup>
    {
        /// <summary>
        /// Supplies a fresh Data.Markup so that the setters have an object to write to.
        /// </summary>
        public UIMarkup() : base(new Data.Markup())
        {
        }

        public UIMarkup(IMarkup markup) : base(markup)
        {
        }

        public MarkupType MarkupType
        {
            get { return BusinessObject.MarkupType; }
            set { BusinessObject.MarkupType = value; OnPropertyChanged(nameof(MarkupType)); }
        }

        public CalculationMethod CalculationMethod
        {
            get { return BusinessObject.CalculationMethod; }
            set { BusinessObject.CalculationMethod = value; OnPropertyChanged(nameof(CalculationMethod)); }
        }

        public decimal Amount
        {
            get { return BusinessObject.Amount; }
            set { BusinessObject.Amount = value; OnPropertyChanged(nameof(Amount)); }
        }

        public decimal Percent
        {
            get { return BusinessObject.Percent; }
            set { BusinessObject.Percent = value; OnPropertyChanged(nameof(Percent)); }
        }

        public int RoundingMethod
        {
            get { return BusinessObject.RoundingMethod; }
            set { BusinessObject.RoundingMethod = value; OnPropertyChanged(nameof(RoundingMethod)); }
        }

        public decimal PriceMultipleOf
        {
            get { return BusinessObject.PriceMultipleOf; }
            set { BusinessObject.PriceMultipleOf = value; OnPropertyChanged(nameof(PriceMultipleOf)); }
        }

        public decimal PriceEndIn
        {
            get { return BusinessObject.PriceEndIn; }
            set { BusinessObject.PriceEndIn = value; OnPropertyChanged(nameof(PriceEndIn)); }
        }

        public RoundingDirection RoundingDirection
        {
            get { return BusinessObject.RoundingDirection; }
            set { BusinessObject.RoundingDirection = value; OnPropertyChanged(nameof(RoundingDirection)); }
        }

        /// <summary>Takes every setting of the other markup.</summary>
        public void Copy(UIMarkup markup)
        {
            // Goes through each setter, so eight change notifications fire. Values are copied into
            // this markup's own business object, and the two markups stay separate afterwards.
            MarkupType = markup.MarkupType;
            CalculationMethod = markup.CalculationMethod;
            Amount = markup.Amount;
            Percent = markup.Percent;
            RoundingMethod = markup.RoundingMethod;
            PriceMultipleOf = markup.PriceMultipleOf;
            PriceEndIn = markup.PriceEndIn;
            RoundingDirection = markup.RoundingDirection;
        }
    }
}
