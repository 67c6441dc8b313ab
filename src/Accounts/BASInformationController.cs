/*
 * Drives the BAS link options screen. It loads the options from a container supplied by the
 * context, and applies defaults when those options are new. It exposes visibility flags computed
 * from the record's GST and PAYG choices, and it saves through the options service. The flags are
 * plain getters over DataRecord, so every read reflects the latest edits. Before a container is
 * processed, the record's business object is placed into it and any local-only validation results
 * join the shared results list.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BASInformationController : BaseControllerHelper<IBASLinkOptionsService, IBASLinkOptions, UIBasLinkOptionsList, UIBASLinkOptions>
	{
		private BASInformationContext _basInformationContext;

		public BASInformationController()
			: base()
		{
			UseApplicationService = false;
		}

        /// <summary>
        /// Built on first read and cached in _basInformationContext. The base context is reused
        /// when it already is a BASInformationContext; otherwise it is wrapped in a new one. Later
        /// reads return that same instance.
        /// </summary>
        public BASInformationContext Context
        {
            get
            {
                return _basInformationContext
                    ?? (_basInformationContext = base.Context as BASInformationContext
                    ?? new BASInformationContext(base.Context));
            }
        }

		/// <summary>
		/// Takes the options held by the context's container. When the container marks them as new,
		/// defaults are applied to that same object before it is returned.
		/// </summary>
		public override IBASLinkOptions GetDataObject()
		{
			var objBASInformationContainer = this.Context.GetBASInformationContainerObject();
			var returnObj = objBASInformationContainer.Options;

			if (objBASInformationContainer.IsNewOption)
			{
				returnObj.SetDefaultsOnBASLinkOptions();
			}

			return returnObj;
		}

        public int FirstMonthOfYear
        {
            get
            {
                return Context.AccountingProperties.StartOfFinancialYear.Month;
            }
        }

        public int CurrentFinancialYear
        {
            get
            {
                return Context.AccountingProperties.CurrentFiscalYear;
            }
        }

        /// <summary>
        /// Shown only when all four checks pass: the simplified accounting method is on, a GST
        /// frequency is set, it is not quarterly with instalment option 2, and the calculation
        /// method is not MethodA. IsGSTFreePurchasesVisible repeats the same four checks.
        /// </summary>
        public bool IsGSTFreeSalesVisible
        {
            get
            {
				if (!DataRecord.IsSimplifiedAccountingMethod)
					return false;

                if (DataRecord.GSTReportingFreq == BASGSTReportinFreq.None)
                    return false;

                if (DataRecord.GSTReportingFreq == BASGSTReportinFreq.Quarterly && DataRecord.GSTOption == BASGSTOption.InstalmentBasePaymentOption2)
                    return false;

                if (DataRecord.GSTCalcMethod == BASCalcMethod.MethodA)
                    return false;

                return true;
            }
        }

        public bool IsGSTFreePurchasesVisible
        {
            get
            {
				if (!DataRecord.IsSimplifiedAccountingMethod)
					return false;

				if (DataRecord.GSTReportingFreq == BASGSTReportinFreq.None)
                    return false;

                if (DataRecord.GSTReportingFreq == BASGSTReportinFreq.Quarterly && DataRecord.GSTOption == BASGSTOption.InstalmentBasePaymentOption2)
                    return false;

                if (DataRecord.GSTCalcMethod == BASCalcMethod.MethodA)
                    return false;

                return true;
            }
        }

		/// <summary>
		/// Uses the same rules as the GST-free flags but without the simplified-method check, so
		/// this field can show while that method is off.
		/// </summary>
		public bool IsGSTSimplifiedAccountingMethodVisible
		{
			get
			{
				if (DataRecord.GSTReportingFreq == BASGSTReportinFreq.None || DataRecord.GSTCalcMethod == BASCalcMethod.MethodA)
					return false;

				if (DataRecord.GSTReportingFreq == BASGSTReportinFreq.Quarterly && DataRecord.GSTOption == BASGSTOption.InstalmentBasePaymentOption2)
					return false;

				return true;
			}
		}

		/// <summary>
		/// This flag, IsGSTCalcMethodVisible, IsPAYGWithholdingWETLCTFBTVisible and
		/// IsGSTAccountingBasisVisible all need a GST frequency to be set.
		/// IsPAYGWithholdingFBTVisible and IsPAYGInstalmentAnnualVisible are the opposite and show
		/// only when the frequency is None.
		/// </summary>
		public bool IsGSTTaxFuelCreditsVisible
		{
			get
			{
				return DataRecord.GSTReportingFreq != BASGSTReportinFreq.None;
			}
		}

        public bool IsGSTCalcMethodVisible
        {
            get
            {
                return DataRecord.GSTReportingFreq != BASGSTReportinFreq.None;
            }
        }

		public bool IsPAYGWithholdingWETLCTFBTVisible
		{
			get
			{
				return DataRecord.GSTReportingFreq != BASGSTReportinFreq.None;
			}
		}

		public bool IsPAYGWithholdingFBTAmountVisible
		{
			get
			{
				return DataRecord.HasFBTObligations ? true : false;
			}
		}

		public bool IsPAYGWithholdingFBTVisible
		{
			get
			{
				return DataRecord.GSTReportingFreq == BASGSTReportinFreq.None;
			}
		}

		/// <summary>
		/// True only for quarterly frequency with instalment option 2, the same case that hides the
		/// GST-free and simplified-method fields.
		/// </summary>
		public bool IsGSTInstalmentAmountVisible
		{
			get
			{
                if (DataRecord.GSTReportingFreq == BASGSTReportinFreq.Quarterly && DataRecord.GSTOption == BASGSTOption.InstalmentBasePaymentOption2)
					return true;
				else
					return false;
			}
		}

        public bool IsGSTOptionVisible
        {
            get
            {
                return DataRecord.GSTReportingFreq == BASGSTReportinFreq.Quarterly;
            }
        }

		public bool IsGSTAccountingBasisVisible
		{
			get
			{
				return DataRecord.GSTReportingFreq != BASGSTReportinFreq.None;
			}
		}

		public bool IsPAYGInstalmentAnnualVisible
		{
			get
			{
				return DataRecord.GSTReportingFreq == BASGSTReportinFreq.None;
			}
		}

		/// <summary>
		/// Basis and option fields hide only for the quarterly withholding frequency and stay
		/// visible for every other PAYG frequency.
		/// </summary>
		public bool IsPAYGInstalmentAccountingBasisVisible
		{
            get
            {
                return DataRecord.PAYGInstallmentRepFreq != BASPAYGInstallmentRepFreq.QuarterlyWithholding;
            }
		}

		public bool IsPAYGInstalmentAccountingOptionVisible
		{
            get
            {
                return DataRecord.PAYGInstallmentRepFreq != BASPAYGInstallmentRepFreq.QuarterlyWithholding;
            }
		}

		/// <summary>
		/// True when the PAYG frequency is Quarterly or Annual and the option is FixedAmount.
		/// IsPAYGInstalmentRateVisible makes the same test with Rate, so at most one of the two
		/// shows.
		/// </summary>
		public bool IsPAYGInstalmentAccountingAmountVisible
		{
			get
			{
                if (DataRecord.PAYGInstallmentRepFreq == BASPAYGInstallmentRepFreq.Quarterly && DataRecord.PAYGInstalmentOption == BASPAYGInstalmentOption.FixedAmount)
                    return true;

                if (DataRecord.PAYGInstallmentRepFreq == BASPAYGInstallmentRepFreq.Annual && DataRecord.PAYGInstalmentOption == BASPAYGInstalmentOption.FixedAmount)
					return true;
				else
					return false;
			}
		}


		public bool IsPAYGInstalmentRateVisible
		{
            get
            {
                if (DataRecord.PAYGInstallmentRepFreq == BASPAYGInstallmentRepFreq.Quarterly && DataRecord.PAYGInstalmentOption == BASPAYGInstalmentOption.Rate)
					return true;

                if (DataRecord.PAYGInstallmentRepFreq == BASPAYGInstallmentRepFreq.Annual && DataRecord.PAYGInstalmentOption == BASPAYGInstalmentOption.Rate)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Builds the PAYG frequency choices with localised text, in display order: Quarterly, then
		/// Annual only while no GST frequency is set, then Quarterly withholding. The list
		/// therefore has two or three entries.
		/// </summary>
		public List<KeyValuePair<BASPAYGInstallmentRepFreq, string>> GetPAYGInstalmentList()
		{
			var list = new List<KeyValuePair<BASPAYGInstallmentRepFreq, string>> { new KeyValuePair<BASPAYGInstallmentRepFreq, string>(BASPAYGInstallmentRepFreq.Quarterly, BASPAYGInstallmentRepFreq.Quarterly.GetLocalisedText(this.ProductProfile)) };
			if (IsPAYGInstalmentAnnualVisible)
			{
				list.Add(new KeyValuePair<BASPAYGInstallmentRepFreq, string>(BASPAYGInstallmentRepFreq.Annual, BASPAYGInstallmentRepFreq.Annual.GetLocalisedText(this.ProductProfile)));
			}
			list.Add(new KeyValuePair<BASPAYGInstallmentRepFreq, string>(BASPAYGInstallmentRepFreq.QuarterlyWithholding, BASPAYGInstallmentRepFreq.QuarterlyWithholding.GetLocalisedText(this.ProductProfile)));
			return list;
		}

	    /// <summary>
	    /// Returns null without calling the service when the object is not IBASLinkOptions.
	    /// </summary>
	    protected override object SaveChangesPerformSave(object objectToSave)
		{
			var o = objectToSave as IBASLinkOptions;
			if (o == null)
				return null;
			
			return this.ObjectService.SetBASLinkOptions(o);
		}

		/// <summary>
		/// Requires ObjectService to implement IValidator. It validates the record's underlying
		/// business object and wraps each result as a UI result tied to DataRecord and the property
		/// that result names.
		/// </summary>
		public List<IUIValidationResult> ValidateOptions()
		{
			var results = (this.ObjectService as IValidator).Validate(((API.Base.IUIObject)this.DataRecord).BusinessObject).ToList();
			var returnList = new List<IUIValidationResult>();
			foreach (var r in results)
			{
				returnList.Add(new UIValidationResult(this.DataRecord, r.PropertyName, r));
			}
			return returnList;
		}

		/// <summary>
		/// Fills the container at most once. After the base step, it leaves untouched any container
		/// that is not a BAS container, any container whose Options are already set, and any record
		/// that cannot be saved.
		/// </summary>
		protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
		{
			base.SetContainerWithObjectsToProcess(container, results);

			var o = container as IBASInformationContainer;
			if (o == null)
				return;

			if (o.Options != null)
				return;

			if (this.DataRecord.CanPerformSave == false)
				return;

			o.Options = this.DataRecord.BusinessObject;

			// Local-only results, when the record supports them, are appended to the caller's
			// results list, which is changed in place.
			var localOnlyValidator = this.DataRecord as IUIValidatableLocal;
			if (localOnlyValidator != null)
				results.AddRange(localOnlyValidator.ValidationResultsLocal());
		}
    }
}
