/*
 * Declares the pay run checks, with one overload for each thing checked: leave in advance, a pay
 * run filter and an hourly wages line. Through ValidateAggregate it also checks a whole allocation
 * or template. Every method takes the same reference data and returns a sequence of validation
 * results, so callers can combine the results of several calls.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Payroll
{
    /// <summary>The checks of a pay run's parameters.</summary>
    public interface IPayRunValidationService : IServiceBase
    {
        IEnumerable<IValidationResult> Validate(IPayRunLeaveInAdvance leaveInAdvance, IPayRunValidationReferenceData referenceData);
        IEnumerable<IValidationResult> Validate(IPayRunFilter filter, IPayRunValidationReferenceData referenceData);
        IEnumerable<IValidationResult> Validate(VALNEVIK.Huxley.API.Entities.PayrollAU.IEmployeePaymentTemplateHourlyWagesLine leave, IPayRunValidationReferenceData referenceData);
        IEnumerable<IValidationResult> ValidateAggregate(VALNEVIK.Huxley.API.Entities.PayrollAU.IEmployeePaymentTemplateAllocation allocation, IPayRunValidationReferenceData referenceData);
        IEnumerable<IValidationResult> ValidateAggregate(VALNEVIK.Huxley.API.Entities.PayrollAU.IEmployeePaymentTemplate template, IPayRunValidationReferenceData referenceData);
    }
}
