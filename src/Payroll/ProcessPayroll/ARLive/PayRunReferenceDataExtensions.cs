/*
 * Builds the reference data used to validate a pay run. Each lookup found in the UI context is
 * copied into a dictionary of validation projections keyed by item id. A lookup type the context
 * does not hold is skipped, which leaves its property unset. Company preferences and the pay run
 * are always set. When server reference data is supplied, payroll settings, registers, employee
 * details, categories, STP phase status and licence come from it; otherwise only employee payroll
 * details are filled, from the local lookup. The filters variant passes null for both arguments,
 * so it uses the local branch and leaves PayRun null.
 */
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public static class PayRunReferenceDataExtensions
    {
        public static IPayRunValidationReferenceData GetPayRunFiltersValidationReferenceData(this IUIContext context)
        {
            return GetPayRunValidationReferenceData(context, null, null);
        }

        public static IPayRunValidationReferenceData GetPayRunValidationReferenceData(this IUIContext context, IPayRunReferenceDataContainer serverReferenceData, Huxley.API.DTO.IPayRun payRun)
        {
            // The result is a dynamic instance of the interface, filled property by property
            // below.
            var result = ARLiveDynamicType<IPayRunValidationReferenceData>.NewInstance();

            if (context.TryGetLookupData<ICategoryLookup>(out var categories))
            {
                // Each lookup item is copied through CloneFactory into a new projection created by
                // the factory lambda. ToDictionary throws if two items share an Id, and the same
                // holds for each lookup block below.
                result.Categories = categories.ToDictionary(c => c.Id, c => CloneFactory.Copy<ICategoryLookup, ICategoryValidationProjection, ICategoryValidationProjection>(c, () => ARLiveDynamicType<ICategoryValidationProjection>.NewInstance()));
            }

            if (context.TryGetLookupData<ICardLookup>(out var cards))
            {
                result.Cards = cards.ToDictionary(c => c.Id, c => CloneFactory.Copy<ICardLookup, ICardValidationProjection, ICardValidationProjection>(c, () => ARLiveDynamicType<ICardValidationProjection>.NewInstance()));
            }

            if (context.TryGetLookupData<IJobLookup>(out var jobs))
            {
                result.Jobs = jobs.ToDictionary(c => c.Id, c => CloneFactory.Copy<IJobLookup, IJobValidationProjection, IJobValidationProjection>(c, () => ARLiveDynamicType<IJobValidationProjection>.NewInstance()));
            }

            if (context.TryGetLookupData<IAccountLookup>(out var accounts))
            {
                result.Accounts = accounts.ToDictionary(c => c.Id, c => CloneFactory.Copy<IAccountLookup, IAccountValidationProjection, IAccountValidationProjection>(c, () => ARLiveDynamicType<IAccountValidationProjection>.NewInstance()));
            }

            if (context.TryGetLookupData<ICustomListValueLookup>(out var customListValues))
            {
                result.CustomListValues = customListValues.ToDictionary(c => c.Id, c => CloneFactory.Copy<ICustomListValueLookup, ICustomListValueValidationProjection, ICustomListValueValidationProjection>(c, () => ARLiveDynamicType<ICustomListValueValidationProjection>.NewInstance()));
            }

            if (context.TryGetLookupData<IEmploymentClassificationLookup>(out var employmentClassifications))
            {
                result.EmploymentClassifications = employmentClassifications.ToDictionary(c => c.Id, c => CloneFactory.Copy<IEmploymentClassificationLookup, IEmploymentClassificationValidationProjection, IEmploymentClassificationValidationProjection>(c, () => ARLiveDynamicType<IEmploymentClassificationValidationProjection>.NewInstance()));
            }

            // Company preferences are copied unconditionally, so context.CompanyPreferences is
            // read even when every lookup is missing.
            result.CompanyPreferences = CloneFactory.Copy<IUICompanyPreferences, ICompanyPreferencesProjection, ICompanyPreferencesProjection>(context.CompanyPreferences, () => ARLiveDynamicType<ICompanyPreferencesProjection>.NewInstance());
            result.PayRun = payRun;

            if (serverReferenceData != null)
            {
                result.PayrollSettings = serverReferenceData.PayrollSettings;
                result.EmployeePayrollCategoryRegisters = serverReferenceData.EmployeePayrollCategoryRegisters;
                // The dictionary is rebuilt to cast each value to the validation projection type,
                // keeping the keys. This throws if EmployeePayrollDetails is null or a value does
                // not implement that interface.
                result.EmployeePayrollDetails = serverReferenceData.EmployeePayrollDetails.ToDictionary(a => a.Key, a => (IEmployeePayrollDetailValidationProjection)a.Value);
                result.PayrollCategories = serverReferenceData.PayrollCategories;
                result.StpPhaseStatus = serverReferenceData.StpPhaseStatus;
                result.Licence = serverReferenceData.Licence;
            }
            else
            {
                // Without server data, only employee payroll details have a local fallback.
                // Settings, registers, categories, STP status and licence stay unset.
                if (context.TryGetLookupData<IEmployeePayrollDetailsLookup>(out var employeePayrollDetails))
                {
                    result.EmployeePayrollDetails = employeePayrollDetails.ToDictionary(d => d.Id, d => CloneFactory.Copy<IEmployeePayrollDetailsLookup, IEmployeePayrollDetailValidationProjection, IEmployeePayrollDetailValidationProjection>(d, () => ARLiveDynamicType<IEmployeePayrollDetailValidationProjection>.NewInstance()));
                }
            }

            return result;
        }
    }
}
