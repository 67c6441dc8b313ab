/*
 * Builds the lists of STP categories a user can pick for a payroll category type, each paired with
 * its localised display text. A public method for the first phase and one for phase 2 each choose
 * a group from StpCategoryGroups, using the contribution basis for superannuation, and pass it to
 * a private builder that adds the text. The helper also opens help topics through a callback the
 * caller supplies. It reads whether the company is registered for STP Phase 2 and keeps that
 * answer per instance, and it recognises the ETP component categories.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    /// <summary>
    /// Keeps one piece of state per instance, the cached Phase 2 registration flag; every other
    /// member works only from its arguments or constants.
    /// </summary>
    public class StpCategoryUiHelper : IStpCategoryUiHelper
    {
        /// <summary>
        /// Help topic names handed to the showHelp callback by the two static methods below.
        /// </summary>
        private const string AtoGuidelinesLink = "ato_stpcategories.htm";
        private const string LumpSumEGuidelinesLink = "lumpsum.htm";
        /// <summary>
        /// Null until IsRegisteredForStpPhase2 first runs, then fixed for the life of this
        /// instance, so later changes to the company property are not seen here.
        /// </summary>
        private bool? _registerForStpPhase2;

        /// <summary>
        /// Allowance, wage and leave loading share the wages group, and Reportable maps to the
        /// not-reportable group. Super needs a contribution basis; any type not listed throws
        /// ArgumentException.
        /// </summary>
        public IEnumerable<KeyValuePair<STPCategory,string>> GetStpCategoryList(IUIProductProfile productProfile, PayrollCategoryType pcType, SuperannuationContributionBasis? contributionBasis = null)
        {
            switch (pcType)
            {
                case PayrollCategoryType.Deduction:
                    return GetStpCategoryList(StpCategoryGroups.StpDeductions, productProfile);
                case PayrollCategoryType.Tax:
                    return GetStpCategoryList(StpCategoryGroups.StpTaxes, productProfile);
                case PayrollCategoryType.Allowance:
                case PayrollCategoryType.Wage:
                case PayrollCategoryType.LeaveLoading:
                    return GetStpCategoryList(StpCategoryGroups.StpWages, productProfile);
                case PayrollCategoryType.Reportable:
                    return GetStpCategoryList(StpCategoryGroups.StpNotReportable, productProfile);
                case PayrollCategoryType.Super:
                {
                    // Each of the four bases has its own group here, e.g. Productivity gives the
                    // StpSuperProductivity list.
                    if (contributionBasis.HasValue)
                    {
                        switch (contributionBasis.GetValueOrDefault())
                        {
                            case SuperannuationContributionBasis.AdditionalEmployer:
                                return GetStpCategoryList(StpCategoryGroups.StpSuperEmployerAdditional, productProfile);
                            case SuperannuationContributionBasis.Productivity:
                                return GetStpCategoryList(StpCategoryGroups.StpSuperProductivity, productProfile);
                            case SuperannuationContributionBasis.NotReportable:
                                return GetStpCategoryList(StpCategoryGroups.StpNotReportable, productProfile);
                            case SuperannuationContributionBasis.SuperGuarantee:
                                return GetStpCategoryList(StpCategoryGroups.StpSuperGuarantee, productProfile);
                        }
                    }
                    // Reached when the basis is null or is none of the four values above.
                    throw new ArgumentException("Payroll Category Type: " + pcType + ", Contribution Basis: " + contributionBasis + " is unhandled");
                }
                case PayrollCategoryType.SuperSalarySacrifice:
                    return GetStpCategoryList(StpCategoryGroups.StpSuperSalarySacrifice, productProfile);
                default:
                    throw new ArgumentException("Payroll Category Type: " + pcType + " is unhandled");
            }
        }

        /// <summary>
        /// Deductions, wages and salary sacrifice use the Stp2 groups, while taxes and reportable
        /// reuse the first phase groups. For Super, only SuperGuarantee keeps its own group, and
        /// additional employer, productivity and not reportable all share Stp2SuperGuaranteeResc.
        /// </summary>
        public IEnumerable<KeyValuePair<STPCategory, string>> GetStp2CategoryList(IUIProductProfile productProfile, PayrollCategoryType pcType, SuperannuationContributionBasis? contributionBasis = null)
        {
            switch (pcType)
            {
                case PayrollCategoryType.Deduction:
                    return GetStp2CategoryList(StpCategoryGroups.Stp2Deductions, productProfile);
                case PayrollCategoryType.Tax:
                    return GetStp2CategoryList(StpCategoryGroups.StpTaxes, productProfile);
                case PayrollCategoryType.Allowance:
                case PayrollCategoryType.Wage:
                case PayrollCategoryType.LeaveLoading:
                    return GetStp2CategoryList(StpCategoryGroups.Stp2Wages, productProfile);
                case PayrollCategoryType.Reportable:
                    return GetStp2CategoryList(StpCategoryGroups.StpNotReportable, productProfile);
                case PayrollCategoryType.Super:
                {
                    if (contributionBasis.HasValue)
                    {
                        switch (contributionBasis.GetValueOrDefault())
                        {
                            case SuperannuationContributionBasis.SuperGuarantee:
                                return GetStp2CategoryList(StpCategoryGroups.StpSuperGuarantee, productProfile);
                            case SuperannuationContributionBasis.AdditionalEmployer:
                            case SuperannuationContributionBasis.Productivity:
                            case SuperannuationContributionBasis.NotReportable:
                                return GetStp2CategoryList(StpCategoryGroups.Stp2SuperGuaranteeResc, productProfile);
                        }
                    }
                    throw new ArgumentException("Payroll Category Type: " + pcType + ", Contribution Basis: " + contributionBasis + " is unhandled");
                }
                case PayrollCategoryType.SuperSalarySacrifice:
                    return GetStp2CategoryList(StpCategoryGroups.Stp2SuperSalarySacrifice, productProfile);
                default:
                    throw new ArgumentException("Payroll Category Type: " + pcType + " is unhandled");
            }
        }

        /// <summary>
        /// Returns a new list in the group's own order, one pair per entry with no de-duplication;
        /// the group list itself is only read.
        /// </summary>
        private IEnumerable<KeyValuePair<STPCategory,string>> GetStpCategoryList(List<STPCategory> stpCategories, IUIProductProfile productProfile)
        {
            var stpCategoriesList = new List<KeyValuePair<STPCategory, string>>();
            stpCategories.ForEach(stpType => stpCategoriesList.Add(new KeyValuePair<STPCategory, string>(stpType, stpType.GetLocalisedText(productProfile))));

            return stpCategoriesList;
        }

        private IEnumerable<KeyValuePair<STPCategory, string>> GetStp2CategoryList(List<STPCategory> stp2Categories, IUIProductProfile productProfile)
        {
            var stp2CategoriesList = new List<KeyValuePair<STPCategory, string>>();
            // Passing "StpPhase2" to GetLocalisedText is the only difference from the first phase
            // builder.
            stp2Categories.ForEach(stpType => stp2CategoriesList.Add(new KeyValuePair<STPCategory, string>(stpType, stpType.GetLocalisedText(productProfile, "StpPhase2"))));

            return stp2CategoriesList;
        }

        /// <summary>
        /// Static because it needs no instance state, only the link constant and the caller's
        /// callback.
        /// </summary>
        public static void ShowATOGuidelines(Action<string> showHelp)
        {
            showHelp(AtoGuidelinesLink);
        }

        public static void ShowLumpSumEGuidelines(Action<string> showHelp)
        {
            showHelp(LumpSumEGuidelinesLink);
        }

        /// <summary>
        /// The company property is read at most once per instance; each later call returns the
        /// cached value.
        /// </summary>
        public bool IsRegisteredForStpPhase2(IUIContext context)
        {
            if(!_registerForStpPhase2.HasValue)
                _registerForStpPhase2 = GetStpPhase2Registration(context);
            return _registerForStpPhase2.GetValueOrDefault();
        }

        /// <summary>
        /// Reads the property on every call with no caching. If the property is missing or is not a
        /// boolean property, the cast gives null and the result is false.
        /// </summary>
        public bool GetStpPhase2Registration(IUIContext context)
        {
            var propertyRegisterForStpPhase2 = context.CreateService<ICompanyPropertyService>(false)
            .GetProperty(KnownCompanyProperty.RegisterForStpPhase2) as ICompanyPropertyBool;

            return propertyRegisterForStpPhase2?.Value ?? false;
        }

        /// <summary>
        /// True only for these three ETP component categories; every other category returns false.
        /// </summary>
        public bool IsEtpPayrollCategory(STPCategory stpCategory)
        {
            return stpCategory == STPCategory.EtpComponentARemoval ||
                   stpCategory == STPCategory.EtpComponentBRemoval ||
                   stpCategory == STPCategory.EtpComponentCounted;
        }
    }
}
