using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>One part of an invoice's payment schedule: what is due in it and what has been received.</summary>
    public interface IInvoicePaymentSchedule
    {
        int InstallmentNumber { get; }
        string Description { get; }
        InvoicePaymentScheduleType Type { get; }
        decimal ReceivableAmount { get; }
        decimal ReceivedAmount { get; set; }
        InvoicePaymentScheduleStatus ScheduleStatus { get; set; }
    }
}
