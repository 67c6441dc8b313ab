/*
 * Wraps a SchedulePaymentChoice so a view can bind to SelectedType; setting it writes to the
 * wrapped choice and raises a property change under that name.
 */
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISchedulePaymentChoice : UIObject<SchedulePaymentChoice>
    {
        public UISchedulePaymentChoice()
        {
        }

        public UISchedulePaymentChoice(SchedulePaymentChoice choice) : base(choice)
        {
        }

        public PaymentScheduleCreationType SelectedType
        {
            get { return BusinessObject.SelectedType; }
            set { BusinessObject.SelectedType = value; OnPropertyChanged(nameof(SelectedType)); }
        }
    }
}
