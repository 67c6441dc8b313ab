/*
 * One row of a transaction search: the business event id, Src and IdNumber, date, memo, charge and
 * payment amounts, and whether the row is void.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class FindTransactionChargesPayments : IFindTransactionChargesPayments
    {
        public int BusinessEventId { get; set; }
        public string Src { get; set; }
        public string IdNumber { get; set; }
        public DateTime Date { get; set; }
        public string Memo { get; set; }
        public decimal Charge { get; set; }
        public decimal Payment { get; set; }
        public bool IsVoid { get; set; }
    }
}
