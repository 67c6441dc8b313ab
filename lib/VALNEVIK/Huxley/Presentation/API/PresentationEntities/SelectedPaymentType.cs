namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The kind of payments an electronic payment batch is prepared for.</summary>
    public enum SelectedPaymentType
    {
        ManualBill,
        SupplierPayment,
        ElectronicPayment,
        PaySuperanuation,
        PayPAYE,
        DirectCreditPayment,
        DirectCreditCardPayment,
        DirectDebitPayment,
        DirectDebitDebitCard,
    }
}
