using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>The kind of payment schedule the user chose to create.</summary>
    public class SchedulePaymentChoice
    {
        public PaymentScheduleCreationType SelectedType { get; set; }
    }
}
