/*
 * Members number from zero in declared order, with ActivityStatementList as the default.
 */
namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    /// <summary>The payment identification asked for.</summary>
    public enum PaymentIdentificationOperation
    {
        ActivityStatementList,
        EmailSubject,
        GetOnlineInvoiceViewInvoiceLink,
        Identify
    }
}
