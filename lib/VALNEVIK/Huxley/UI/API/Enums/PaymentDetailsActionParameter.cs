namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>How the payment details screen is opened: plainly or while a recurring template is edited.</summary>
    public enum PaymentDetailsActionParameter
    {
        None,
        EditTemplate
    }
}
