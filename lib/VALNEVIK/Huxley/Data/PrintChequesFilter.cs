/*
 * Criteria for choosing cheques to print: account, cheque id range, cheque type and date range,
 * where null bounds stay open. A new filter selects only unprinted cheques and prints one copy of
 * each.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.Data
{
    public class PrintChequesFilter : IUIPrintChequesFilter
    {
        public int? AccountId { get; set; }
        public string ChequeFromId { get; set; }
        public string ChequeToId { get; set; }
        public ChequeTypeFilter ChequeType { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public bool SelectUnprintedOnly { get; set; } = true;
        public string FirstChequeNumberInPrinter { get; set; }
        public int PrintNCopiesOfEach { get; set; } = 1;
    }
}
