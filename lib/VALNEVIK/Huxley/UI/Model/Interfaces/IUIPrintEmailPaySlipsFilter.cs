using System;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>Which pay slips are listed to print or e-mail: of an employee, a cheque number and date range, the employees' custom list values, only those not printed yet.</summary>
    public interface IUIPrintEmailPaySlipsFilter
    {
        int? CardId { get; set; }
        string ChequeFromId { get; set; }
        string ChequeToId { get; set; }
        int? CustomList1ValueId { get; set; }
        int? CustomList2ValueId { get; set; }
        int? CustomList3ValueId { get; set; }
        DateTime? FromDate { get; set; }
        DateTime? ToDate { get; set; }
        string Identifiers { get; set; }
        bool SelectUnprintedOnly { get; set; }
        int PrintNCopiesOfEach { get; set; }
    }
}
