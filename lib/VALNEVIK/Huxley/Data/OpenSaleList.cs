/*
 * One row of a list of open sales: the card id and name, invoice number, invoice and due dates,
 * days overdue, and balance still due.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class OpenSaleList : IOpenSaleList
    {
        public int Id { get; set; }
        public int CardId { get; set; }
        public string CardName { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime Date { get; set; }
        public DateTime DueDate { get; set; }
        public int DaysOverdue { get; set; }
        public decimal BalanceDue { get; set; }
    }
}
