/*
 * Every setting is writable. Account and dates are nullable, and the cheque range and printer
 * start number are strings, so they are not checked as integers here.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>Which cheques a cheque run lists and how they are printed.</summary>
    public interface IUIPrintChequesFilter
    {
        int? AccountId { get; set; }
        string ChequeFromId { get; set; }
        string ChequeToId { get; set; }
        ChequeTypeFilter ChequeType { get; set; }
        DateTime? FromDate { get; set; }
        DateTime? ToDate { get; set; }
        bool SelectUnprintedOnly { get; set; }
        string FirstChequeNumberInPrinter { get; set; }
        int PrintNCopiesOfEach { get; set; }
    }
}
