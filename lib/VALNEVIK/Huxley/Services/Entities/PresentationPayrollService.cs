using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Reads the payroll category lists from the stored categories, by name.</summary>
    public class PresentationPayrollService : IPresentationPayrollService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationPayrollService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IWagesPayrollCategorySummary> GetWagesPayrollCategorySummary() => Of(t => t == PayrollCategoryType.Wages);

        public IEnumerable<IDeductionPayrollCategorySummary> GetDeductionPayrollCategorySummary() => Of(t => t == PayrollCategoryType.Deduction);

        public IEnumerable<IExpensePayrollCategorySummary> GetExpensePayrollCategorySummary() => Of(t => t == PayrollCategoryType.Expense);

        public IEnumerable<IEntitlementsPayrollCategorySummary> GetEntitlementsPayrollCategorySummary() => Of(t => t == PayrollCategoryType.Entitlements);

        /// <summary>The leave categories, those the employee accrues this payroll year first.</summary>
        public IEnumerable<IEntitlementsPayrollCategorySummary> GetCurrentPayrollYearEntitlementsWithAccrualsSummary(int employeePayrollDetailsId)
        {
            var accrued = _database.Table<EmployeePayrollDetails>().Where(d => d.Id == employeePayrollDetailsId).SelectMany(d => d.PayrollCategoryIds).ToList();
            return Of(t => t == PayrollCategoryType.Entitlements).OrderBy(c => !accrued.Contains(c.Id)).ToList();
        }

        public IEnumerable<ISuperannuationPayrollCategorySummary> GetSuperannuationPayrollCategorySummary() => Of(t => t.IsSuper());

        public IEnumerable<ITaxesPayrollCategorySummary> GetTaxesPayrollCategorySummary() => Of(t => t == PayrollCategoryType.Tax);

        /// <summary>
        /// The recorded pays whose slips are asked for: of the employee, in the cheque number and
        /// date range, of employees with the custom list values and all the identifiers given, and
        /// only those whose slips are not printed yet when asked.
        /// </summary>
        public IEnumerable<IEmployeePaymentEventSummary> GetEmployeePaySlipsToBePrinted(int? cardId, string chequeFromId, string chequeToId, int? customList1ValueId, int? customList2ValueId, int? customList3ValueId, DateTime? fromDate, DateTime? toDate, string identifiers, bool selectUnprintedOnly)
        {
            return PaySlips(cardId, chequeFromId, chequeToId, customList1ValueId, customList2ValueId, customList3ValueId, fromDate, toDate, identifiers, selectUnprintedOnly ? DocumentAction.Printed : (DocumentAction?)null, false);
        }

        /// <summary>As the pays to print, of employees whose pay slips are e-mailed, with the e-mail address and the company's pay slip subject and message; only those not sent yet when asked.</summary>
        public IEnumerable<IEmployeePaymentEventSummary> GetEmployeePaySlipsToBeEmailed(int? cardId, string chequeFromId, string chequeToId, int? customList1ValueId, int? customList2ValueId, int? customList3ValueId, DateTime? fromDate, DateTime? toDate, string identifiers, bool selectUnsentOnly)
        {
            return PaySlips(cardId, chequeFromId, chequeToId, customList1ValueId, customList2ValueId, customList3ValueId, fromDate, toDate, identifiers, selectUnsentOnly ? DocumentAction.Email : (DocumentAction?)null, true);
        }

        private IEnumerable<IEmployeePaymentEventSummary> PaySlips(int? cardId, string chequeFromId, string chequeToId, int? customList1ValueId, int? customList2ValueId, int? customList3ValueId, DateTime? fromDate, DateTime? toDate, string identifiers, DocumentAction? notYet, bool emailed)
        {
            var settings = _database.Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>();
            return _database.Table<EmployeePaymentEvent>()
                .Select(p => new { Pay = p, Card = _database.FindById<Card>(p.EmployeeId), Details = _database.Table<EmployeePayrollDetails>().FirstOrDefault(d => d.EmployeeId == p.EmployeeId) })
                .Where(r => r.Card != null && (cardId == null || r.Pay.EmployeeId == cardId)
                    && InRange(r.Pay.EventId, chequeFromId, chequeToId)
                    && (fromDate == null || r.Pay.PaymentDate.Date >= fromDate.Value.Date) && (toDate == null || r.Pay.PaymentDate.Date <= toDate.Value.Date)
                    && (customList1ValueId == null || r.Card.CustomList1Id == customList1ValueId)
                    && (customList2ValueId == null || r.Card.CustomList2Id == customList2ValueId)
                    && (customList3ValueId == null || r.Card.CustomList3Id == customList3ValueId)
                    && (identifiers ?? string.Empty).All(c => (r.Card.Identifiers ?? string.Empty).Contains(c))
                    && (notYet == null || r.Pay.PaySlipStatus != notYet)
                    && (!emailed || r.Details?.PaySlipDelivery == PaySlipDeliveryOptions.Email || r.Details?.PaySlipDelivery == PaySlipDeliveryOptions.EmailPdf))
                .Select(r => (IEmployeePaymentEventSummary)new EmployeePaymentEventSummary { Id = r.Pay.Id, EventId = r.Pay.EventId, Payee = r.Card.Name, PaymentDate = r.Pay.PaymentDate, Amount = r.Pay.Amount, Uid = r.Pay.Uid, EmailAddress = r.Details?.PaySlipEmail, Subject = settings.DefaultPaySlipEmailSubject, Message = settings.DefaultPaySlipEmailBody })
                .ToList();
        }

        /// <summary>
        /// The employees with payroll details that superannuation choice letters are made for: the
        /// one asked for, with the custom list values and all the identifiers given, active ones
        /// only unless asked; each with the company's name and ABN.
        /// </summary>
        public IEnumerable<IEmployeeSuperFundSummary> GetEmployeeSuperFundSummary(int? cardId, int? customList1ValueId, int? customList2ValueId, int? customList3ValueId, string identifiers, bool includeInactiveEmployees)
        {
            var settings = _database.Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>();
            return _database.Table<EmployeePayrollDetails>()
                .Select(d => _database.FindById<Card>(d.EmployeeId))
                .Where(c => c != null && (cardId == null || c.Id == cardId) && (includeInactiveEmployees || c.IsVisible)
                    && (customList1ValueId == null || c.CustomList1Id == customList1ValueId)
                    && (customList2ValueId == null || c.CustomList2Id == customList2ValueId)
                    && (customList3ValueId == null || c.CustomList3Id == customList3ValueId)
                    && (identifiers ?? string.Empty).All(i => (c.Identifiers ?? string.Empty).Contains(i)))
                .OrderBy(c => c.Name)
                .Select(c => (IEmployeeSuperFundSummary)new EmployeeSuperFundSummary { Id = c.Id, EmployeeName = c.Name, CardId = c.CardID, TFN = c.TaxIdNumber, CompanyName = settings.CompanyName, ABN = settings.ABN })
                .ToList();
        }

        /// <summary>A number in the range: compared as numbers when all three are, else as text; an empty end is open.</summary>
        private static bool InRange(string number, string from, string to)
        {
            Func<string, string, int> compare = (a, b) => long.TryParse(a, out var x) && long.TryParse(b, out var y) ? x.CompareTo(y) : string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
            return (string.IsNullOrEmpty(from) || compare(number, from) >= 0) && (string.IsNullOrEmpty(to) || compare(number, to) <= 0);
        }

        private List<PayrollCategory> Of(Func<PayrollCategoryType, bool> kind)
        {
            return _database.FindAll<PayrollCategory>().Where(c => kind(c.Type)).OrderBy(c => c.Name).Select(_database.Copy).ToList();
        }
    }
}
