/*
 * Backs the leave tracking dialog for one hourly wages line of an employee payment template. The
 * line comes from entity parameter 0, and a LeaveTrackingInfoArgs object from parameter 1 supplies
 * the employee id and name, the pay period bounds and the reference data container. When the UI
 * record loads, it receives the reference data, empty dates take the pay period bounds, and a zero
 * leave category takes the first entitlement linked to the line's payroll category. Saving
 * validates the business object and then appends the record's local checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Payroll;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Utilities;
using Huxley.PresentationDomain.Authority;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    /// <summary>
    /// Read-only holder of an employee's first and last name and a template id, all set once in the
    /// constructor.
    /// </summary>
    internal class ProblemTemplateInfoBase
    {
        public readonly string FirstName;
        public readonly string LastName;
        public readonly int TemplateId;

        public ProblemTemplateInfoBase(string firstName, string lastName, int templateId)
        {
            FirstName = firstName;
            LastName = lastName;
            TemplateId = templateId;
        }
    }

    /// <summary>
    /// Adds the hourly wages payroll category id and its description to the name and template id
    /// held by the base.
    /// </summary>
    internal class ProblemTemplateInfoHourly : ProblemTemplateInfoBase
    {
        public readonly int HourlyWagesPayrollCategoryId;
        public readonly string HourlyCategoryDescription;

        public ProblemTemplateInfoHourly(string firstName, string lastName, int hourlyWagesPayrollCategoryId, string hourlyCategoryDescription, int templateId) : base(firstName, lastName, templateId)
        {
            HourlyWagesPayrollCategoryId = hourlyWagesPayrollCategoryId;
            HourlyCategoryDescription = hourlyCategoryDescription;
        }
    }

    public class LeaveTrackingInfoTemplateController
        : BaseControllerBusinessObject<IPayRunValidationService, IEmployeePaymentTemplateHourlyWagesLine, UIEmployeePaymentLeaveTrackingInfo>
    {
        public override IEmployeePaymentTemplateHourlyWagesLine GetDataObject()
        {
            // Parameter 0 must be the hourly wages line; if it is missing, InvalidDataException is
            // thrown so the controller never runs without data.
            var dataObject = EntInfo.GetParameter<IEmployeePaymentTemplateHourlyWagesLine>(0);
            if (dataObject == null)
            {
                throw new InvalidDataException("Cannot initialize LeaveTrackingInfoTemplateController without property data");
            }
            return dataObject;
        }

        protected override void OnAfterDataRecordLoaded(UIEmployeePaymentLeaveTrackingInfo dataRecord)
        {
            // Reference data is injected first, and the date and category defaults below are
            // applied before the base handler runs.
            dataRecord.InjectReferenceDataContainer(LeaveTrackingInfoArgs.ReferenceData);
            SetupLeaveTrackingDates();
            // Only a zero category is replaced, so a category that is already chosen survives a
            // reload; with no entitlements the category stays zero.
            if (DataRecord.TempCategory == 0 && EntitlementCategoriesList.Any())
                //defaults leave type to the first item in list
                DataRecord.TempCategory = EntitlementCategoriesList.First().Key;  
            base.OnAfterDataRecordLoaded(dataRecord);
        }

        private LeaveTrackingInfoArgs LeaveTrackingInfoArgs
        {
            get
            {
                // This is read again on every access, so each use of the args, including
                // ReferenceDataContainer and EntitlementCategoriesList, repeats the parameter 1
                // lookup and the null check.
                var parameter = EntInfo.GetParameter<LeaveTrackingInfoArgs>(1);
                if (parameter == null)
                {
                    throw new InvalidDataException("Cannot initialize LeaveTrackingInfoTemplateController without property data");
                }
                return parameter;
            }
        }

        private IPayRunReferenceDataContainer ReferenceDataContainer => LeaveTrackingInfoArgs.ReferenceData;

        /// <summary>
        /// Built anew on each access, in the order the container returns the ids. For example, ids
        /// 5 and 9 give (5, description of category 5) and (9, description of category 9), and 5
        /// becomes the default TempCategory.
        /// </summary>
        public List<KeyValuePair<int, string>> EntitlementCategoriesList
        {
            get
            {
                return ReferenceDataContainer.GetEntitlementsForEmployeeWithLinkedPayrollCategory(
                    LeaveTrackingInfoArgs.EmployeeId,
                    DataRecord.HourlyWagesPayrollCategoryId
                            ) // filters entitlements for employee and payroll category id
                    .Select(id => new KeyValuePair<int, string>(id, ReferenceDataContainer.PayrollCategories[id].Description))
                    .ToList();
            }
        }

        /// <summary>
        /// Return the description of Payroll category that hourly row refer to.
        /// The decription is used in the Leave Info Dialog
        /// </summary>
        public string CategoryDescription => DataRecord.Description;

        public string EmployeeName => LeaveTrackingInfoArgs.EmployeeName;

        /// <summary>
        /// Only null dates are filled, so dates already on the record are kept; otherwise start and
        /// end take the pay period start and end from the args.
        /// </summary>
        public void SetupLeaveTrackingDates()
        {
            DataRecord.StartDate = DataRecord.StartDate ?? LeaveTrackingInfoArgs.PayPeriodStart;
            DataRecord.EndDate = DataRecord.EndDate ?? LeaveTrackingInfoArgs.PayPeriodEnd;
        }

        //validation functions

        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            // With no objects there is nothing to validate, so an empty result is returned.
            if (uiObjects == null)
            {
                return Enumerable.Empty<IUIValidationResult>();
            }

            // Single throws unless exactly one leave tracking record is among the objects.
            var uiEmployeePaymentLeaveTrackingInfo = uiObjects.OfType<UIEmployeePaymentLeaveTrackingInfo>().Single();
            var validationReferenceData = this.Context.GetPayRunValidationReferenceData(ReferenceDataContainer, null); //use existing reference data container for validation to keep the cache
            var validationResults = ObjectService.Validate(uiEmployeePaymentLeaveTrackingInfo.BusinessObject, validationReferenceData);

            //create the UI representation and add local UI defined validations
            var uiValidationResults = UIValidationResultExtensions.AddFullObjectIValidationResultsToUIValidationResults(Context, validationResults);
            // Local UI checks are appended after the business results, so they come last in the
            // returned list.
            uiValidationResults.AddRange(uiEmployeePaymentLeaveTrackingInfo.ValidationResultsLocal());

            return uiValidationResults;
        }
    }
}
