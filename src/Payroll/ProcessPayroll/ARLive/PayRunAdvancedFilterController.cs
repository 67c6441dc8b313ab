/*
 * Drives the advanced pay run filter dialog. The filter being edited is the result of
 * ProjectionCloneUtility.Clone applied to the IPayRunFilter passed as the first entity parameter.
 * The dropdown and checked list sources are localised enum texts ordered by key. The three custom
 * list captions come from the context's custom list lookup, which is fetched once and then kept in
 * a field. Before saving, the filter is validated against pay run filter reference data and the
 * results are converted into UI validation results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.ApplicationServices.Payroll;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using Huxley.PresentationDomain.Authority;
using System.Collections;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.Supers;
using HuxleyApplicationException = VALNEVIK.Huxley.API.HuxleyApplicationException;
using UIExceptionCode = VALNEVIK.Huxley.UI.API.Enums.UIExceptionCode;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class PayRunAdvancedFilterController
        : BaseControllerBusinessObject<IPayRunValidationService, IPayRunFilter, UIPayRunAdvancedFilter>
    {
        /// <summary>
        /// All custom lists for Company, Employee, Project, Payroll Category and Vehicle
        /// </summary>
        private IEnumerable<ICustomListLookup> _allCustomLists;

        public override IPayRunFilter GetDataObject()
        {
            // Only the first parameter is inspected. If there are no parameters, or the first one
            // is not an IPayRunFilter, a HuxleyApplicationException is thrown.
            if (EntInfo.Parameters != null && EntInfo.Parameters.Any())
            {
                var firstParameter = EntInfo.Parameters.ElementAt(0);

                var filterPerson = firstParameter as IPayRunFilter;
                if (filterPerson != null)
                {
                    // The value returned by Clone, not the filter that was passed in, becomes the
                    // data object being edited.
                    return ProjectionCloneUtility.Clone(filterPerson);
                }
            }

            throw new HuxleyApplicationException("You must provide a filter to display");
        }

        public void ResetToDefaults()
        {
            // Delegates to the UI record, so the reset acts on the filter currently shown in the
            // dialog.
            DataRecord.ResetToDefaults();
        }

        /// <summary>
        /// Get employment basis list that is used to display in employment basis dropdown list
        /// </summary>
        public IList<KeyValuePair<Enum, string>> EmploymentBasisList
        {
            get
            {
                return EnumHelperExtensionMethods.GetEnumLocalisedTextListOrderedByKey(typeof(PayrollEmploymentType));
            }
        }

        /// <summary>
        /// Get employment status list that is used to display in employment status checkedlistbox
        /// </summary>
        public IList<KeyValuePair<Enum, string>> EmploymentStatusList
        {
            get
            {
                return EnumHelperExtensionMethods.GetEnumLocalisedTextListOrderedByKey(typeof(PayrollEmploymentStatus));
            }
        }


        /// <summary>
        /// Each caption asks for its one-based index; GetCustomListName performs the lookup and
        /// adds the trailing colon.
        /// </summary>
        public string CustomList1Name
        {
            get
            {
                return GetCustomListName(1);
            }
        }

        public string CustomList2Name
        {
            get
            {
                return GetCustomListName(2);
            }
        }

        public string CustomList3Name
        {
            get
            {
                return GetCustomListName(3);
            }
        }

        /// <summary>
        /// Retrieve the custom list name with specific index (from 1 to 3)
        /// </summary>
        /// <param name="index">from 1 to 3</param>
        /// <returns>The custom list name for specific Index</returns>
        private string GetCustomListName(int index)
        {
            // The lookup is fetched only while the field is null, and later calls reuse the cached
            // lists. If the fetch fails, HuxleyUIException with LookupNotFound is thrown.
            if (_allCustomLists == null && !Context.TryGetLookupData(out _allCustomLists))
            {
                throw new HuxleyUIException(UIExceptionCode.LookupNotFound);
            }
            // Only employee custom lists are searched, and ListIndex is zero-based, so index 2
            // matches ListIndex 1. If no list matches, the name is empty.
            var result = _allCustomLists
                .Where(a => a.ListType == (int)CustomListTypeEnum.Employee &&
                    a.ListIndex == index - 1)
                    .Select(a => a.ListName)
                        .FirstOrDefault() ?? string.Empty;

            // A colon is always appended, so a missing list yields ":" and a list named Region
            // yields "Region:".
            return result + ":";
        }

        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            // With no objects there is nothing to validate, so an empty result is returned.
            if (uiObjects == null)
            {
                return Enumerable.Empty<IUIValidationResult>();
            }

            // Single throws unless exactly one filter record is present.
            var uiPayRunAdvancedFilter = uiObjects.OfType<UIPayRunAdvancedFilter>().Single();
            var validationReferenceData = this.Context.GetPayRunFiltersValidationReferenceData();
            // Only the service results are converted; no local UI checks are added here.
            var validationResults = ObjectService.Validate(uiPayRunAdvancedFilter.BusinessObject as IPayRunFilter, validationReferenceData);

            return UIValidationResultExtensions.AddFullObjectIValidationResultsToUIValidationResults(Context, validationResults);
        }
    }
}
