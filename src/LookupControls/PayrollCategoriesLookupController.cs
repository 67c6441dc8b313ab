/*
 * Builds the payroll category lookup list for a picker. The search type decides which categories
 * to fetch: lookups already held by the context are filtered in memory by category type, and only
 * when the context has none is the matching service query used. The HourlyWageAlways list type
 * instead loads the hourly wage categories of the employee card in CardId. Lists of two or more
 * items then lose their final-pay hourly wage categories, except those re-enabled for the FinalPay
 * list type, and are sorted by description. Setting any of the search properties resets the loaded
 * data.
 */
namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    using System;
    using System.Collections.Generic;
    using Huxley.API.Core;
    using Huxley.API.Entities.PayrollAU;
    using Huxley.API.Services.Entities;
    using Huxley.API.Services.Payroll;
    using UI.API.Lists;
    using UI.API.Enums;
    using UI.Base;
    using Model.Facades.Payroll;
    using Presentation.API;
    using Presentation.API.PresentationEntities;
    using Enums = Huxley.API.Enums;
    using System.Linq;
    using Huxley.API.Enums.Payroll;
    using Huxley.API.Services.Core;

    /// <summary>
    /// Holds the category search type and list type a caller wants. It starts with
    /// PayrollCategorySearchType.None, which GetCategoriesByPayrollCategoryType handles in its
    /// default case, so it yields all categories.
    /// </summary>
    public class PayrollCategoryLookupFilter
    {
        public PayrollCategoryLookupFilter()
        {
            PayrollCategoryType = PayrollCategorySearchType.None;
        }

        public PayrollCategorySearchType PayrollCategoryType { get; set; }

        public PayrollCategoryLookupSearchType PayrollCategoryLookupListType { get; set; }
    }

    public class PayrollCategoriesLookupController : BaseLookupController<IPresentationLookupService, IPayrollCategoriesLookup, UIPayrollCategoriesLookup, IPayrollCategory>
    {
        /// <summary>
        /// A load never leaves this null: GetDataObjectList replaces a null filter with a new one
        /// before using it.
        /// </summary>
        private PayrollCategoryLookupFilter _filterType = new PayrollCategoryLookupFilter();
        private PayrollCategoryLookupSearchType _payrollCategoryLookupSearchType;
        private PayrollCategorySearchType _categorySearchType = PayrollCategorySearchType.None;

        private int _cardId;
        /// <summary>
        /// Holds the card's hourly wage list from the last HourlyWageAlways load with a non-zero
        /// CardId; other loads leave it as it was.
        /// </summary>
        private IEnumerable<IPayrollCategoriesLookup> cachelist;
        
        /// <summary>
        /// Unlike the bill filter, these setters call ResetData even when the new value equals the
        /// old one.
        /// </summary>
        public PayrollCategorySearchType PayrollCategoryType
        {
            get{ return _categorySearchType;}
            set{ 
                _categorySearchType = value;
                ResetData();
            }
        }

        public PayrollCategoryLookupSearchType PayrollCategoryLookupListType
        {
            get { return _payrollCategoryLookupSearchType; }
            set
            {
                _payrollCategoryLookupSearchType = value;
                ResetData();
            }
        }

        /// <summary>
        /// Read only when the list type is HourlyWageAlways; there, zero means no card, and the
        /// load returns null.
        /// </summary>
        public int CardId
        {
            get { return _cardId;}
            set
            {
                _cardId = value;
                ResetData();
            }
        }

        /// <summary>
        /// Final-pay names offered once STP phase 2 applies to an online file. They are matched
        /// against Description by exact string equality, so case and spacing must agree.
        /// </summary>
        private readonly string[] _voluntaryUnusedAnnualLeaveFinalPayCategoryNames =
        {
            "FP: Unused AL - ULT",
            "FP: AL Loading - ULT"
        };

        /// <summary>
        /// Added to the offered names only when the TaxAndSuperAmendments feature is also enabled.
        /// </summary>
        private readonly string[] _voluntaryUnusedLSLFinalPayCategoryNames =
        {
            "FP: Unused LSL - ULT" 
        };

        /// <summary>
        /// Every hourly wage category with one of these descriptions counts as final pay. Names
        /// here that appear in neither list above are never offered.
        /// </summary>
        private readonly string[] _finalPayCategoryNames =
        {
            "FP: Unused AL - A (R)",
            "FP: AL Loading Lump Sum A (R)",
            "FP: Unused AL - ULT",
            "FP: AL Loading - ULT",
            "FP: Unused LSL - Lump Sum B",
            "FP: Unused LSL - Lump Sum A (R)",
            "FP: Unused LSL - Lump Sum A (T)",
            "FP: Unused LSL - ULT",
        };

        /// <summary>
        /// Passing the filter object already held does nothing, even if its properties were changed
        /// since. To trigger a reset, a caller has to pass a different object or set the
        /// controller's properties.
        /// </summary>
        public void SetFilterType(PayrollCategoryLookupFilter filterType)
        {
            if (!ReferenceEquals(_filterType, filterType))
            {
                _filterType = filterType;
                // The filter's search types become the controller's, which each load writes back
                // into the filter; a null filter keeps the controller's.
                _categorySearchType = filterType?.PayrollCategoryType ?? _categorySearchType;
                _payrollCategoryLookupSearchType = filterType?.PayrollCategoryLookupListType ?? _payrollCategoryLookupSearchType;
                _isDataListDirty = true;
                ResetData();
            }
        }

        /// <summary>
        /// Only a change set that includes PayrollCategory marks the list dirty; other cache
        /// refreshes leave it untouched.
        /// </summary>
        protected override void OnCacheRefreshEvent(object sender, UI.API.Base.CacheRefreshEventArgs e)
        {
            if (e.ChangeSet.Contains(Enums.SetType.PayrollCategory))
            {
                _isDataListDirty = true;
            }
        }

        protected override IEnumerable<IPayrollCategoriesLookup> GetDataObjectList()
        {
            IEnumerable<IPayrollCategoriesLookup> category = null;

            // The filter object is refreshed from the controller's properties on every load;
            // SetFilterType has already taken a given filter's values into them.
            if (_filterType == null)
                _filterType = new PayrollCategoryLookupFilter();
            _filterType.PayrollCategoryType = _categorySearchType;
            _filterType.PayrollCategoryLookupListType = _payrollCategoryLookupSearchType;

            // HourlyWageAlways ignores PayrollCategoryType, and neither the context data nor the
            // type-based queries are used.
            if (_filterType.PayrollCategoryLookupListType == PayrollCategoryLookupSearchType.HourlyWageAlways)
            {
                if(_cardId != 0)
                {
                    cachelist = ObjectService.GetHourlyWagesPayrollCategoryLookupByEmployeeCard(CardId);
                    category = cachelist;
                }
            }
            else
            {
                category = GetCategoriesByPayrollCategoryType();
            }

            // Example: a FinalPay list holding hourly wage categories "FP: Unused AL - ULT" and
            // "FP: Unused AL - A (R)" keeps the first only when STP phase 2 and an online file
            // apply. It drops the second, then sorts everything by Description. Null, empty and
            // one-item lists skip both filtering and sorting and come back as they are.
            if (category != null && category.Count() > 1)
            {
                return GetEnabledPayrollCategories(category).OrderBy(payrollCategory => payrollCategory.Description);
            }

            return category;
        }

        /// <summary>
        /// Each listed type first tries the context's lookups and falls back to its own service
        /// query. The default case, which covers None and any unlisted type, always asks the
        /// service for all categories and never reads the context.
        /// </summary>
        private IEnumerable<IPayrollCategoriesLookup> GetCategoriesByPayrollCategoryType()
        {
            IEnumerable<IPayrollCategoriesLookup> lookup;
            switch (_filterType.PayrollCategoryType)
            {
                case PayrollCategorySearchType.Wages_SuperDed_Group:
                    if (!TryGetPayrollCategoryFromContext(out lookup, _filterType.PayrollCategoryType))
                    {
                        lookup = ObjectService.GetWagesSuperDeductionAndGroupsPayrollCategoriesLookups();
                    }
                    break;
                case PayrollCategorySearchType.Salary_Hourly_AccountingTotal:
                    if (!TryGetPayrollCategoryFromContext(out lookup, _filterType.PayrollCategoryType))
                    {
                        lookup = ObjectService.GetHourlySalaryWagesAndGroupsPayrollCategoriesLookups();
                    }
                    break;
                case PayrollCategorySearchType.Hourly_AccountingTotal:
                    if (!TryGetPayrollCategoryFromContext(out lookup, _filterType.PayrollCategoryType))
                    {
                        lookup = ObjectService.GetHourlyWagesAndGroupsPayrollCategoriesLookups();
                    }
                    break;
                case PayrollCategorySearchType.HourlyWagesOnly:
                    if (!TryGetPayrollCategoryFromContext(out lookup, _filterType.PayrollCategoryType))
                    {
                        lookup = ObjectService.GetHourlyWagesPayrollCategoryLookup();
                    }
                    break;
                case PayrollCategorySearchType.Deduction:
                    if (!TryGetPayrollCategoryFromContext(out lookup, _filterType.PayrollCategoryType))
                    {
                        lookup = ObjectService.GetDeductionPayrollCategoryLookups();
                    }
                    break;

                case PayrollCategorySearchType.Expense:
                    if (!TryGetPayrollCategoryFromContext(out lookup, _filterType.PayrollCategoryType))
                    {
                        lookup = ObjectService.GetExpensePayrollCategoryLookups();
                    }
                    break;

                case PayrollCategorySearchType.Super:
                    if (!TryGetPayrollCategoryFromContext(out lookup, _filterType.PayrollCategoryType))
                    {
                        lookup = ObjectService.GetSuperannuationPayrollCategoryLookups();
                    }
                    break;

                case PayrollCategorySearchType.Tax:
                    if (!TryGetPayrollCategoryFromContext(out lookup, _filterType.PayrollCategoryType))
                    {
                        lookup = ObjectService.GetTaxPayrollCategoryLookups();
                    }
                    break;

                case PayrollCategorySearchType.AllExceptGroups:
                    if (!TryGetPayrollCategoryFromContext(out lookup, _filterType.PayrollCategoryType))
                    {
                        lookup = ObjectService.GetAllPayrollCategoriesExceptGroupsLookups();
                    }
                    break;

                default:
                    lookup = ObjectService.GetAllPayrollCategoriesLookups();
                    break;
            }

            return lookup;
        }

        /// <summary>
        /// Splits the list by IsFinalPayCategory. Non-final categories are always kept and come
        /// first; final-pay ones are added back only for the FinalPay list type, and only as far as
        /// GetEnabledFinalPayCategories allows.
        /// </summary>
        private IEnumerable<IPayrollCategoriesLookup> GetEnabledPayrollCategories(IEnumerable<IPayrollCategoriesLookup> list)
        {
            var nonFinalPayCategories = list.Where(payrollCategory => !IsFinalPayCategory(payrollCategory));
            var finalPayCategories = list.Where(IsFinalPayCategory);

            if (PayrollCategoryLookupListType == PayrollCategoryLookupSearchType.FinalPay)
            {
                return nonFinalPayCategories.Concat(GetEnabledFinalPayCategories(finalPayCategories));
            }

            return nonFinalPayCategories;
        }

        private IEnumerable<IPayrollCategoriesLookup> GetEnabledFinalPayCategories(IEnumerable<IPayrollCategoriesLookup> finalPayCategories)
        {
            var enabledFinalPayCategories = new List<IPayrollCategoriesLookup>();

            // Both conditions are required; if either is false, no final-pay category is offered,
            // even for the FinalPay list type.
            if (!Context.IsStpPhase2 || !Context.IsOnlineFile)
            {
                return enabledFinalPayCategories;
            }

            enabledFinalPayCategories.AddRange(finalPayCategories
                .Where(finalPayCategory => _voluntaryUnusedAnnualLeaveFinalPayCategoryNames.Contains(finalPayCategory.Description)));

            if (Context.FeatureIsEnabled(Features.TaxAndSuperAmendments, false))
            {
                enabledFinalPayCategories.AddRange(finalPayCategories
                    .Where(finalPayCategory => _voluntaryUnusedLSLFinalPayCategoryNames.Contains(finalPayCategory.Description)));
            }

            return enabledFinalPayCategories;
        }

        /// <summary>
        /// A category with a final-pay name that is not an hourly wage category is treated as
        /// ordinary and always kept.
        /// </summary>
        private bool IsFinalPayCategory(IPayrollCategoriesLookup payrollCategoriesLookup)
        {
            return IsHourlyWagePayrollCategory(payrollCategoriesLookup) &&
                   _finalPayCategoryNames.Contains(payrollCategoriesLookup.Description);
        }

        private bool IsHourlyWagePayrollCategory(IPayrollCategoriesLookup payrollCategoriesLookup)
        {
            return payrollCategoriesLookup.Type == Huxley.API.Entities.PayrollAU.PayrollCategoryType.Wages &&
                payrollCategoriesLookup.WageType == WagePayrollCategoryType.Hourly;
        }

        /// <summary>
        /// Returns true only when the context holds lookup data and the search type is one of the
        /// listed cases. Each result is copied to a list, so later enumeration does not re-run the
        /// filter. Otherwise lookup is empty, and false tells the caller to query the service.
        /// </summary>
        private bool TryGetPayrollCategoryFromContext(out IEnumerable<IPayrollCategoriesLookup> lookup, PayrollCategorySearchType searchType)
        {
            IEnumerable<IPayrollCategoriesLookup> payrollCategoryLookups;
            if (Context.TryGetLookupData(out payrollCategoryLookups))
            {
                switch (searchType)
                {
                    case PayrollCategorySearchType.Wages_SuperDed_Group:
                        lookup = payrollCategoryLookups.Where(pc => (pc.Type == Huxley.API.Entities.PayrollAU.PayrollCategoryType.Wages
                                                              || pc.Type == Huxley.API.Entities.PayrollAU.PayrollCategoryType.Superannuation
                                                              || pc.Type == Huxley.API.Entities.PayrollAU.PayrollCategoryType.Deduction
                                                              || pc.Type == Huxley.API.Entities.PayrollAU.PayrollCategoryType.AccountingTotal)).ToList();
                        return true;
                    case PayrollCategorySearchType.Salary_Hourly_AccountingTotal:
                        // Salary and hourly wages both pass here, since only Type is checked,
                        // together with AccountingTotal.
                        lookup = payrollCategoryLookups.Where(pc => new[]
                        {
                            Huxley.API.Entities.PayrollAU.PayrollCategoryType.Wages,
                            Huxley.API.Entities.PayrollAU.PayrollCategoryType.AccountingTotal
                        }
                            .Contains(pc.Type)).ToList();
                        return true;
                    case PayrollCategorySearchType.Hourly_AccountingTotal:
                        // Only hourly wages pass, plus the HourlyAccountingTotal type rather than
                        // plain AccountingTotal.
                        lookup = payrollCategoryLookups.Where(pc => (pc.Type == Huxley.API.Entities.PayrollAU.PayrollCategoryType.Wages && pc.WageType == VALNEVIK.Huxley.API.Enums.Payroll.WagePayrollCategoryType.Hourly) || pc.Type == Huxley.API.Entities.PayrollAU.PayrollCategoryType.HourlyAccountingTotal).ToList();
                        return true;
                    case PayrollCategorySearchType.HourlyWagesOnly:
                        lookup = payrollCategoryLookups.Where(pc => (pc.Type == Huxley.API.Entities.PayrollAU.PayrollCategoryType.Wages && pc.WageType == VALNEVIK.Huxley.API.Enums.Payroll.WagePayrollCategoryType.Hourly)).ToList();
                        return true;
                    case PayrollCategorySearchType.Deduction:
                        lookup = payrollCategoryLookups.Where(pc => new[] { Huxley.API.Entities.PayrollAU.PayrollCategoryType.Deduction }.Contains(pc.Type)).ToList();
                        return true;
                    case PayrollCategorySearchType.Expense:
                        lookup = payrollCategoryLookups.Where(pc => new[] { Huxley.API.Entities.PayrollAU.PayrollCategoryType.Expense }.Contains(pc.Type)).ToList();
                        return true;
                    case PayrollCategorySearchType.Super:
                        // Super uses the IsSuper extension on the type rather than matching a
                        // single type value.
                        lookup = payrollCategoryLookups.Where(pc => pc.Type.IsSuper()).ToList();
                        return true;
                    case PayrollCategorySearchType.Tax:
                        lookup = payrollCategoryLookups.Where(pc => new[] { Huxley.API.Entities.PayrollAU.PayrollCategoryType.TaxDependent }.Contains(pc.Type)).ToList();
                        return true;
                    case PayrollCategorySearchType.AllExceptGroups:
                        lookup = payrollCategoryLookups.Where(pc => IsStandardOrAccountingTotalTypePayrollCategory(pc)).ToList();
                        return true;
                }
            }

            lookup = Enumerable.Empty<IPayrollCategoriesLookup>();
            return false;
        }

        /// <summary>
        /// Resolves a payroll category by id through a service of type IServToUse created from the
        /// context. A null service gives null, and so does an item that is not an IPayrollCategory,
        /// because of the as cast.
        /// </summary>
        private IPayrollCategory GetBusinessObject<IServToUse, IBusObjToUse>(int id) where IServToUse : class, IIntBusinessObjectService<IBusObjToUse>
            where IBusObjToUse : class, IAggregateRoot
        {
            var service = Context.CreateService<IServToUse>(false);
            if (service == null)
            {
                return null;
            }

            return service.GetItemById(id) as IPayrollCategory;
        }

        /// <summary>
        /// Passes every category whose Type is anything but HourlyAccountingTotal.
        /// </summary>
        private static bool IsStandardOrAccountingTotalTypePayrollCategory(IPayrollCategoriesLookup pc) => pc.Type != Huxley.API.Entities.PayrollAU.PayrollCategoryType.HourlyAccountingTotal;
    }
}
