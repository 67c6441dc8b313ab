namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    /// <summary>What a resource sent for payment identification is.</summary>
    public enum PaymentResourceType
    {
        SettingsConfiguration,
        ActivityStatement,
        AssistData,
        EmailText,
        EmailSubject,
        Invoice,
        SaleType,
        Document,
        Layout,
        TransactionId,
        FormName,
        Email = EmailText
    }
}
