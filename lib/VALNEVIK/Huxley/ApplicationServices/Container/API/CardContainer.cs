/*
 * Gathers everything for editing one card: the card, registers, image, custom fields and lists,
 * payment history, a new address and the payroll details and registers. Most members start null
 * and are filled by whoever loads the container. Only the two rule collections start as empty
 * lists.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class CardContainer : ICardContainer
    {
        /// <summary>
        /// A flag the caller sets; nothing in this class acts on it.
        /// </summary>
        public bool SetAllTransactionAsTaxablePaymentsReporting { get; set; }
        public ICard Card { get; set; }
        public List<ICardRegister> CardRegisters { get; set; }
        public ICardImage CardImage { get; set; }
        /// <summary>
        /// Kept apart from CardImage, so removing the image is a distinct request from setting a
        /// null one.
        /// </summary>
        public bool RemoveCardImage { get; set; }
        public IEnumerable<string> CustomFields { get; set; }
        public IEnumerable<ICustomList> CustomLists { get; set; }
        public IEnumerable<ICustomListValue> CustomListValues { get; set; }
        public ICardPaymentHistory CardPaymentHistory { get; set; }
        public decimal Overdue { get; set; }
        public IAddress NewAddress { get; set; }
        public IPayrollSettings PayrollSettings { get; set; }
        public IEmployeePayrollDetails EmployeePayrollDetails { get; set; }
        public IEnumerable<IEmployeePayrollCategoryRegisters> EmployeePayrollCategoryRegisters { get; set; }
        /// <summary>
        /// Pairs each payroll category register with a decimal amount; the list is null until
        /// assigned.
        /// </summary>
        public List<KeyValuePair<IEmployeePayrollCategoryRegisters, decimal>> EmployeePayrollCategoryRegistersList { get; set; }
        /// <summary>
        /// A flag for the caller to read; this class does nothing with it.
        /// </summary>
        public bool ShouldResetPayHistory { get; set; }
        public IPayrollEntitlementsSummary CurrentPayrollYearEntitlementsWithAccrualsSummary { get; set; }
        /// <summary>
        /// This and SuperannuationFundRules start empty, so a caller can list them without a null
        /// check.
        /// </summary>
        public IEnumerable<IBusinessRuleDescriptor> EmployeePayrollDetailsRules { get; set; } = new List<IBusinessRuleDescriptor>();
        public IEnumerable<IBusinessRuleDescriptor> SuperannuationFundRules { get; set; } = new List<IBusinessRuleDescriptor>();
        public bool IsStpPhase2 { get; set; }
    }
}
