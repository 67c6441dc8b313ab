using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An invoice's deposit and balance as entered on the deposit schedule screen.</summary>
    public class DepositScheduleData
    {
        public decimal InvoiceTotal { get; set; }
        public DateTime InvoiceOccurredDate { get; set; }
        public TermsPaymentType TermsPaymentType { get; set; }
        public decimal DepositAmount { get; set; }
        public DateTime? DepositDueDate { get; set; }
        public DateTime? BalanceDueDate { get; set; }
        public int SelectedPreset { get; set; }
    }
}
