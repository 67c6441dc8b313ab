/*
 * Criteria for choosing pay slips to print or email: card, cheque id range, three custom list
 * values, date range and identifiers. By default only unprinted slips are selected and one copy of
 * each is printed.
 */
using System;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.Data
{
    public class PrintEmailPaySlipsFilter : IUIPrintEmailPaySlipsFilter
    {
        public int? CardId { get; set; }
        public string ChequeFromId { get; set; }
        public string ChequeToId { get; set; }
        public int? CustomList1ValueId { get; set; }
        public int? CustomList2ValueId { get; set; }
        public int? CustomList3ValueId { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public string Identifiers { get; set; }
        public bool SelectUnprintedOnly { get; set; } = true;
        public int PrintNCopiesOfEach { get; set; } = 1;
    }
}
