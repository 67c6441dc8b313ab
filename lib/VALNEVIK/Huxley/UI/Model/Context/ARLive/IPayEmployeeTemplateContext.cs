/*
 * Extends the pay run context with per-line calculation on an employee payment template. Each
 * method takes the pay run, its reference data, the template and the line, and returns nothing, so
 * any result must show in those objects or in the context. PreviewJournal gives a journal
 * transaction for a template container.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public interface IPayEmployeeTemplateContext : IPayRunContext
    {
        void RecalculateHours(IPayRun payRun, IPayRunReferenceDataContainer referenceData, IEmployeePaymentTemplate template, IEmployeePaymentTemplateLineBase line);
        void RecalculateAmount(IPayRun payRun, IPayRunReferenceDataContainer referenceData, IEmployeePaymentTemplate template, IEmployeePaymentTemplateLineBase line);
        void CalculateHours(IPayRun payRun, IPayRunReferenceDataContainer referenceData, IEmployeePaymentTemplate template, IEmployeePaymentTemplateLineBase line);
        void CalculateAmount(IPayRun payRun, IPayRunReferenceDataContainer referenceData, IEmployeePaymentTemplate template, IEmployeePaymentTemplateLineBase line);
        IJournalTransaction PreviewJournal(PayEmployeeTemplateContainer container);
    }
}
