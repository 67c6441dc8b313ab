/*
 * One installment of a sale's payment schedule, tied to a sale event by SaleEventId and numbered
 * by InstallmentNumber. It holds amounts receivable and received, a status, and a due date that
 * may be null.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    public class InvoicePaymentSchedule : IInvoicePaymentSchedule
    {
        public int SaleEventId { get; set; }
        public int InstallmentNumber { get; set; }
        public string Description { get; set; }
        public InvoicePaymentScheduleType Type { get; set; }
        public decimal ReceivableAmount { get; set; }
        public decimal ReceivedAmount { get; set; }
        public DateTime? DueDate { get; set; }
        public InvoicePaymentScheduleStatus ScheduleStatus { get; set; }
    }
}
