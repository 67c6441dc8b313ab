/*
 * Returns the rows of each of the six category kinds with no arguments. It also has filtered calls
 * for one employee's entitlements, for employee super funds and for pay slips. The row types come
 * from both entity namespaces imported above.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>The rows of the payroll category lists, one list for each kind.</summary>
    public interface IPresentationPayrollService : IServiceBase
    {
        IEnumerable<IWagesPayrollCategorySummary> GetWagesPayrollCategorySummary();
        IEnumerable<IDeductionPayrollCategorySummary> GetDeductionPayrollCategorySummary();
        IEnumerable<IExpensePayrollCategorySummary> GetExpensePayrollCategorySummary();
        IEnumerable<IEntitlementsPayrollCategorySummary> GetEntitlementsPayrollCategorySummary();
        /// <summary>
        /// Takes an employee's payroll details ID and returns the same row type as the full
        /// entitlements list.
        /// </summary>
        IEnumerable<IEntitlementsPayrollCategorySummary> GetCurrentPayrollYearEntitlementsWithAccrualsSummary(int employeePayrollDetailsId);
        IEnumerable<ISuperannuationPayrollCategorySummary> GetSuperannuationPayrollCategorySummary();
        IEnumerable<ITaxesPayrollCategorySummary> GetTaxesPayrollCategorySummary();
        /// <summary>
        /// The three customListNValueId filters are nullable ints, like ICardSummary's CustomList1
        /// to CustomList3.
        /// </summary>
        IEnumerable<IEmployeeSuperFundSummary> GetEmployeeSuperFundSummary(int? cardId, int? customList1ValueId, int? customList2ValueId, int? customList3ValueId, string identifiers, bool includeInactiveEmployees);
        /// <summary>
        /// The emailed and printed pay slip calls take the same filters in the same order, except
        /// the last flag: selectUnsentOnly here, selectUnprintedOnly below.
        /// </summary>
        IEnumerable<IEmployeePaymentEventSummary> GetEmployeePaySlipsToBeEmailed(int? cardId, string chequeFromId, string chequeToId, int? customList1ValueId, int? customList2ValueId, int? customList3ValueId, System.DateTime? fromDate, System.DateTime? toDate, string identifiers, bool selectUnsentOnly);
        IEnumerable<IEmployeePaymentEventSummary> GetEmployeePaySlipsToBePrinted(int? cardId, string chequeFromId, string chequeToId, int? customList1ValueId, int? customList2ValueId, int? customList3ValueId, System.DateTime? fromDate, System.DateTime? toDate, string identifiers, bool selectUnprintedOnly);
    }
}
