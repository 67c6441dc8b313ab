using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A card with what is shown and saved along with it.</summary>
    public interface ICardContainer : IObjectContainer
    {
        bool SetAllTransactionAsTaxablePaymentsReporting { get; set; }
        ICard Card { get; set; }
        List<ICardRegister> CardRegisters { get; set; }
        ICardImage CardImage { get; set; }
        bool RemoveCardImage { get; set; }
        IEnumerable<string> CustomFields { get; }
        IEnumerable<ICustomList> CustomLists { get; }
        IEnumerable<ICustomListValue> CustomListValues { get; }
        ICardPaymentHistory CardPaymentHistory { get; }
        /// <summary>What is owed on the card's sales or purchases past their due dates.</summary>
        decimal Overdue { get; }
        /// <summary>The address a new card starts with.</summary>
        IAddress NewAddress { get; }
        IPayrollSettings PayrollSettings { get; set; }
        IEmployeePayrollDetails EmployeePayrollDetails { get; set; }
        IEnumerable<IEmployeePayrollCategoryRegisters> EmployeePayrollCategoryRegisters { get; }
        /// <summary>The employee's pay category registers to save, each with its total as shown.</summary>
        List<KeyValuePair<IEmployeePayrollCategoryRegisters, decimal>> EmployeePayrollCategoryRegistersList { get; set; }
        /// <summary>Whether the employee's pay history is cleared before the registers are saved.</summary>
        bool ShouldResetPayHistory { get; set; }
        IPayrollEntitlementsSummary CurrentPayrollYearEntitlementsWithAccrualsSummary { get; set; }
        IEnumerable<IBusinessRuleDescriptor> EmployeePayrollDetailsRules { get; }
        IEnumerable<IBusinessRuleDescriptor> SuperannuationFundRules { get; }
        bool IsStpPhase2 { get; }
    }
}
