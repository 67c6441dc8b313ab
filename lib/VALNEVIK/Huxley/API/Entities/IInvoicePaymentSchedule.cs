using System;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>One part of an invoice's payment schedule: what is due in it, by when, and what has been received.</summary>
    public interface IInvoicePaymentSchedule
    {
        int SaleEventId { get; set; }
        int InstallmentNumber { get; set; }
        string Description { get; set; }
        InvoicePaymentScheduleType Type { get; set; }
        decimal ReceivableAmount { get; set; }
        decimal ReceivedAmount { get; set; }
        DateTime? DueDate { get; set; }
        InvoicePaymentScheduleStatus ScheduleStatus { get; set; }
    }
}
