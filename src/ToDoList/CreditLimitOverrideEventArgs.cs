/*
 * Carries a customer's balance due, available credit and invoice details to event handlers, with a
 * settable Proceed flag for the handler's answer.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using System;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class CreditLimitOverrideEventArgs : EventArgs
    {
        public UICustomer Customer { get; set; }
        public decimal BalanceDue { get; set; }
        public decimal AvailableCredit { get; set; }
        public string InvoiceNumber { get; set; }
        public string InvoiceDate { get; set; }
        public bool Proceed { get; set; }
    }
}
