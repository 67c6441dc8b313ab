using BrightSword.SwissKnife;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public partial class ReceiveMoneyController
    {
        /// <summary>
        /// Raises CurrencyChanged when the foreign currency id of the record has changed.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnUIModelPropertyChanged(UIPropertyChangedEventArgs e)
        {
            base.OnUIModelPropertyChanged(e);

            // Only a change to the foreign currency id raises CurrencyChanged; the name is taken
            // from the property expression, so a rename of ForeignCurrencyId stays in step.
            if (e.PropertyName == ObjectDescriber.GetName(() => DataRecord.ForeignCurrencyId))
            {
                // Listeners are optional, so the delegate is checked for null before it is
                // invoked.
                if (CurrencyChanged != null)
                {
                    CurrencyChanged();
                }
            }
        }

    }
}
