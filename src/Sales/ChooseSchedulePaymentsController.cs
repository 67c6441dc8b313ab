namespace VALNEVIK.Huxley.UI.Controllers.Sales;

using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;

/// <summary>Type-selection controller that processes the entry form data for the "Choose Schedule Payments" Type prompt.</summary>
public class ChooseSchedulePaymentsController : BaseControllerBusinessObject<SchedulePaymentChoice, UISchedulePaymentChoice>
{
    /// <summary>
    /// GetNewItem and GetDataObject both return a fresh, empty choice; the default type is applied
    /// only later, once the controller is initialized.
    /// </summary>
    public override SchedulePaymentChoice GetNewItem()
    {
        return new SchedulePaymentChoice();
    }

    public override SchedulePaymentChoice GetDataObject()
    {
        return new SchedulePaymentChoice();
    }

    protected override void OnAfterInitializedController()
    {
        base.OnAfterInitializedController();

        // Entering the Type editor chooses "%" by default.  The value is set here without raising the PropertyChanged event.
        DataRecord.SuppressUIPropertyChanged = true;
        DataRecord.SelectedType = PaymentScheduleCreationType.PercentageOfPayment;
        DataRecord.SuppressUIPropertyChanged = false;
    }

    /// <summary>
    /// Stores the chosen type on the record and hands the same value back, so a caller can use the
    /// result directly as the confirmed selection.
    /// </summary>
    public PaymentScheduleCreationType ConfirmSelection(PaymentScheduleCreationType type)
    {
        DataRecord.SelectedType = type;
        return type;
    }
}
