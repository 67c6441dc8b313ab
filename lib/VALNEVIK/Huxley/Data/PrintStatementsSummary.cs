/*
 * A statement row in the print list: payee, balance due and overdue amount.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PrintStatementsSummary : IPrintStatementsSummary
    {
        public int Id { get; set; }
        public string Payee { get; set; }
        public decimal BalanceDue { get; set; }
        public decimal Overdue { get; set; }
    }
}
