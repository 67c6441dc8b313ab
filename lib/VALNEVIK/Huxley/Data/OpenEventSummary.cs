/*
 * Open balance for one event and card: the due date, the balance still due, and the overdue part.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class OpenEventSummary : IOpenEventSummary
    {
        public int Id { get; set; }
        public int CardId { get; set; }
        public DateTime DueDate { get; set; }
        public decimal BalanceDue { get; set; }
        public decimal Overdue { get; set; }
    }
}
