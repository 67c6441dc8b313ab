/*
 * Edits one superannuation payroll category, which may be an expense, an after-tax deduction or a
 * before-tax deduction. EntInfo.EntityType selects which of three lazily created services, loaders
 * and factories are used. OnAfterInitializedController turns that type into flags on DataRecord.
 * The STP category lists and GetSuperannuationCategoryType read those flags, so they depend on
 * initialization having run. On save, the business object, linked-employee changes and local
 * validation results are added to the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.UI.Controllers;

using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
	public class SuperannuationPayrollCategoryDetailController : BaseControllerBusinessObject<ISuperannuationPayrollCategory, UISuperannuationPayrollCategory>
	{
		private readonly IStpCategoryUiHelper _stpCategoryUiHelper;

		public SuperannuationPayrollCategoryDetailController()
		{
			// Without an injected helper, the default StpCategoryUiHelper is used.
			_stpCategoryUiHelper = new StpCategoryUiHelper();
		}

		public SuperannuationPayrollCategoryDetailController(IStpCategoryUiHelper stpCategoryUiHelper)
		{
			_stpCategoryUiHelper = stpCategoryUiHelper;
		}

		#region Public Proterties

		public new SuperannuationPayrollCategoryContext Context
		{
			get
			{
				// The cast throws if the base context is not a
				// SuperannuationPayrollCategoryContext.
				return (SuperannuationPayrollCategoryContext)base.Context;
			}
		}

		private IIntSuperannuationExpensePayrollCategoryService _superannuationExpenseService;
		/// <summary>
		/// Each of the three services is created on first access only and then cached in its field.
		/// </summary>
		private IIntSuperannuationExpensePayrollCategoryService SuperannuationExpenseService
		{
			get
			{
				if (_superannuationExpenseService == null)
				{
					_superannuationExpenseService = Context.CreateService<IIntSuperannuationExpensePayrollCategoryService>();
				}
				return _superannuationExpenseService;
			}
		}
		
		private IIntSuperannuationDeductionAfterTaxPayrollCategoryService _superannuationDeductionAfterTaxService;
		private IIntSuperannuationDeductionAfterTaxPayrollCategoryService SuperannuationDeductionAfterTaxService
		{
			get
			{
				if (_superannuationDeductionAfterTaxService == null)
				{
					_superannuationDeductionAfterTaxService = Context.CreateService<IIntSuperannuationDeductionAfterTaxPayrollCategoryService>();
				}
				return _superannuationDeductionAfterTaxService;
			}
		}

		private IIntSuperannuationDeductionBeforeTaxPayrollCategoryService _superannuationDeductionBeforeTaxService;
		private IIntSuperannuationDeductionBeforeTaxPayrollCategoryService SuperannuationDeductionBeforeTaxService
		{
			get
			{
				if (_superannuationDeductionBeforeTaxService == null)
				{
					_superannuationDeductionBeforeTaxService = Context.CreateService<IIntSuperannuationDeductionBeforeTaxPayrollCategoryService>();
				}
				return _superannuationDeductionBeforeTaxService;
			}
		}

		public IEnumerable<KeyValuePair<SuperannuationContributionBasis, string>> GetSuperContributionBasisList()
		{
			// The seven bases are listed in this fixed order, with None last. Each entry pairs an
			// enum value with its text localised for the current ProductProfile.
			return new List<KeyValuePair<SuperannuationContributionBasis, string>>
			{
				new KeyValuePair<SuperannuationContributionBasis, string>(
					SuperannuationContributionBasis.GrossPayFBTAdjusted,
					SuperannuationContributionBasis.GrossPayFBTAdjusted.GetLocalisedText(ProductProfile)),
				new KeyValuePair<SuperannuationContributionBasis, string>(
					SuperannuationContributionBasis.Amount,
					SuperannuationContributionBasis.Amount.GetLocalisedText(ProductProfile)),
				new KeyValuePair<SuperannuationContributionBasis, string>(
					SuperannuationContributionBasis.CommercialExcessBenefit,
					SuperannuationContributionBasis.CommercialExcessBenefit.GetLocalisedText(ProductProfile)),
				new KeyValuePair<SuperannuationContributionBasis, string>(
					SuperannuationContributionBasis.TaxableValue,
					SuperannuationContributionBasis.TaxableValue.GetLocalisedText(ProductProfile)),
				new KeyValuePair<SuperannuationContributionBasis, string>(
					SuperannuationContributionBasis.TransferRedemptionLumpSum,
					SuperannuationContributionBasis.TransferRedemptionLumpSum.GetLocalisedText(ProductProfile)),
				new KeyValuePair<SuperannuationContributionBasis, string>(
					SuperannuationContributionBasis.LumpSumOther,
					SuperannuationContributionBasis.LumpSumOther.GetLocalisedText(ProductProfile)),
				new KeyValuePair<SuperannuationContributionBasis, string>(
					SuperannuationContributionBasis.None,
					SuperannuationContributionBasis.None.GetLocalisedText(ProductProfile))
			};
		}

		public override ISuperannuationPayrollCategory GetDataObject()
		{
			// A null Id means a new record, so null is returned and nothing is loaded. A non-null
			// Id whose load yields null is treated as an error.
			if (EntInfo.Id != null)
			{
				ISuperannuationPayrollCategory retVal = GetReturnObject();
				if (retVal == null)
				{
					throw new Framework.Exception.HuxleyUIException( VALNEVIK.Huxley.UI.API.Enums.UIExceptionCode.DataObjectServiceResultIsNull );
				}
				else
				{
					return retVal;
				}
			}
			else
			{
				return null;
			}
		}

		public IEnumerable<KeyValuePair<STPCategory, string>> GetStpCategoryList()
		{
			// The offered STP categories depend on both the category kind and the chosen
			// contribution basis. Both are taken from DataRecord, so it must be set first.
			return _stpCategoryUiHelper.GetStpCategoryList(ProductProfile,
				GetSuperannuationCategoryType(), DataRecord.SuperContributionBasis);
		}

		public IEnumerable<KeyValuePair<STPCategory, string>> GetStp2CategoryList()
		{
			return _stpCategoryUiHelper.GetStp2CategoryList(ProductProfile,
			GetSuperannuationCategoryType(), DataRecord.SuperContributionBasis);
		}

		private PayrollCategoryType GetSuperannuationCategoryType()
		{
			// Expense is tested first and after-tax second. If neither flag is set, before-tax is
			// returned by default, even when no flag is set at all.
			if (DataRecord.IsSuperannuationExpensePayrollCategory)
			{
				return PayrollCategoryType.SuperannuationExpense;
			}
			if (DataRecord.IsSuperannuationDeductionAfterTaxPayrollCategory)
			{
				return PayrollCategoryType.SuperannuationDeductionAfterTax;
			}
			return PayrollCategoryType.SuperannuationDeductionBeforeTax;
		}

		#endregion Public Proterties

		#region Private methods

		private ISuperannuationPayrollCategory GetReturnObject()
		{
			ISuperannuationPayrollCategory retval = null;
			// These three checks are independent ifs rather than else-ifs. If a type matched more
			// than one, the last match would win. If none match, null is returned and
			// GetDataObject throws.
			if (typeof( UISuperannuationExpensePayrollCategory ).IsAssignableFrom( EntInfo.EntityType ))
			{
				retval = Context.GetByIdSuperannuationExpenseServiceContainerObject( (int)EntInfo.Id ).SuperannuationPayrollCategory;
			}
			if (typeof( UISuperannuationDeductionAfterTaxPayrollCategory ).IsAssignableFrom( EntInfo.EntityType ))
			{
				retval = Context.GetByIdSuperannuationDeductionAfterTaxServiceContainerObject( (int)EntInfo.Id ).SuperannuationPayrollCategory;
			}
			if (typeof( UISuperannuationDeductionBeforeTaxPayrollCategory ).IsAssignableFrom( EntInfo.EntityType ))
			{
				retval = Context.GetByIdSuperannuationDeductionBeforeTaxServiceContainerObject( (int)EntInfo.Id ).SuperannuationPayrollCategory;
			}

			return retval;
		}

		#endregion

		protected override void OnAfterInitializedController()
		{
			if (DataRecord != null)
			{
				// These flags use exact type equality, while the loaders use IsAssignableFrom. A
				// subclass of one of these types would leave all three flags false and be treated
				// as before-tax.
				DataRecord.IsSuperannuationExpensePayrollCategory = (EntInfo.EntityType == typeof(UISuperannuationExpensePayrollCategory));
				DataRecord.IsSuperannuationDeductionAfterTaxPayrollCategory = (EntInfo.EntityType == typeof(UISuperannuationDeductionAfterTaxPayrollCategory));
				DataRecord.IsSuperannuationDeductionBeforeTaxPayrollCategory = (EntInfo.EntityType == typeof(UISuperannuationDeductionBeforeTaxPayrollCategory));
				if (EntInfo.Parameters != null)
				{
					// Parameters must be an object array whose first element is the contribution
					// basis. Any other shape throws here.
					DataRecord.SuperContributionBasis = (SuperannuationContributionBasis)((object[])EntInfo.Parameters)[0];
				}
				// The base initialization runs only when DataRecord is present.
				base.OnAfterInitializedController();
			}
		}


		public override ISuperannuationPayrollCategory GetNewItem()
		{
			// After-tax, then before-tax, then expense is checked. An unrecognised entity type
			// yields null rather than an exception.
			if (typeof(UISuperannuationDeductionAfterTaxPayrollCategory).IsAssignableFrom(EntInfo.EntityType))
			{
				return Context.GetNewSuperannuationDeductionAfterTaxServiceContainerObject().SuperannuationPayrollCategory;
			}
			if (typeof(UISuperannuationDeductionBeforeTaxPayrollCategory).IsAssignableFrom(EntInfo.EntityType))
			{
				return Context.GetNewSuperannuationDeductionBeforeTaxServiceContainerObject().SuperannuationPayrollCategory;
			}
			if (typeof(UISuperannuationExpensePayrollCategory).IsAssignableFrom(EntInfo.EntityType))
			{
				return Context.GetNewSuperannuationExpenseServiceContainerObject().SuperannuationPayrollCategory;
			}
			return null;
		}

		protected override VALNEVIK.Huxley.API.Services.Core.IServiceBase ObjectService
		{
			get
			{
				// The service is chosen in the same order as GetNewItem, and null is returned for
				// an unrecognised type.
				if (typeof(UISuperannuationDeductionAfterTaxPayrollCategory).IsAssignableFrom(EntInfo.EntityType))
				{
					return SuperannuationDeductionAfterTaxService;
				}
				if (typeof(UISuperannuationDeductionBeforeTaxPayrollCategory).IsAssignableFrom(EntInfo.EntityType))
				{
					return SuperannuationDeductionBeforeTaxService;
				}
				if (typeof(UISuperannuationExpensePayrollCategory).IsAssignableFrom(EntInfo.EntityType))
				{
					return SuperannuationExpenseService;
				}
				return null;
			}
		}

		public void Copy(UISuperannuationPayrollCategory destination, UISuperannuationPayrollCategory source)
		{
			// A null on either side makes the copy do nothing.
			if (destination == null ||
				source == null)
			{
				return;
			}

			destination.CalculationBasis = source.CalculationBasis;
			destination.CalculationBasisAmount = source.CalculationBasisAmount;
			destination.CalculationBasisPayrollCategory = source.CalculationBasisPayrollCategory;
			destination.CalculationBasisPercentage = source.CalculationBasisPercentage;
			destination.CalculationBasisPeriod = source.CalculationBasisPeriod;
			destination.Description = source.Description;
			destination.Exclusion = source.Exclusion;
			destination.ExemptList = source.ExemptList;
			destination.LimitAmount = source.LimitAmount;
			destination.LimitBasisPeriod = source.LimitBasisPeriod;
			destination.LimitPayrollCategory = source.LimitPayrollCategory;
			destination.LimitPercentage = source.LimitPercentage;
			destination.LimitType = source.LimitType;
			destination.PrintOnPayAdvice = source.PrintOnPayAdvice;
			destination.Threshold = source.Threshold;
		}

		protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
		{
			// The base contents are added first, and the superannuation-specific fields are added
			// on top.
			base.SetContainerWithObjectsToProcess(container, results);

			var superannuationContainer = container as ISuperannuationPayrollCategoryContainer;
			if (superannuationContainer == null)
			{
				return;
			}

			// When the record says it cannot be saved, nothing is placed on the container and no
			// local validation results are added.
			if (!DataRecord.CanPerformSave)
			{
				return;
			}

			superannuationContainer.SuperannuationPayrollCategory = DataRecord.BusinessObject;
			superannuationContainer.SelectedLinkedEmployees = DataRecord.SelectedLinkedEmployees;
			// The remove and add lists are materialised with ToList so the container holds its own
			// list. A null list stays null instead of becoming empty.
			superannuationContainer.RemoveLinkedEmployees = DataRecord.RemoveLinkedEmployees != null ? DataRecord.RemoveLinkedEmployees.ToList() : null;
			superannuationContainer.AddLinkedEmployees = DataRecord.AddLinkedEmployees != null ? DataRecord.AddLinkedEmployees.ToList() : null;
			IUIValidatableLocal validationData = DataRecord as IUIValidatableLocal;
			if(validationData != null)
			{
				// Validation results from the record itself are appended to those gathered by the
				// base class.
				results.AddRange(validationData.ValidationResultsLocal());
			}
		}

		public bool IsRegisterForStpPhase2
		{
			// Phase 2 registration is checked by the helper against the current context on every
			// read.
			get { return _stpCategoryUiHelper.IsRegisteredForStpPhase2(Context); }
		}
	}
}
