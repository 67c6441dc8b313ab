using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An invoice's payment schedule as it is being edited, with the invoice values it depends on.</summary>
    public class PaymentScheduleEditData
    {
        public decimal InvoiceTotal { get; set; }
        public DateTime InvoiceOccurredDate { get; set; }
        public DateTime InvoiceDueDate { get; set; }
        public TermsPaymentType? InvoiceTermsPaymentType { get; set; }
        public InvoicePaymentScheduleType PaymentType { get; set; } = InvoicePaymentScheduleType.Percentage;
        public int? SelectedPreset { get; set; }
        public List<IInvoicePaymentSchedule> Schedules { get; set; } = new List<IInvoicePaymentSchedule>();
    }
}
