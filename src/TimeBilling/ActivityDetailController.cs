/*
 * Backs the activity detail screen: it loads or creates an activity together with its current and
 * previous year task registers, and pushes the edited activity back for saving. GetDataObject and
 * GetNewItem fetch the activity through the context's container. The OnAfter hooks then build the
 * facade's register list from that container. SetContainerWithObjectsToProcess hands the edited
 * facade back, with its registers and the delete flag, and gathers local validation results. After
 * a successful save the chosen income account and tax code ids go to the session store, and
 * InitializeItem reuses them as defaults for the next new activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Base;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Registers;
using VALNEVIK.Huxley.UI.Controllers.Utils.Accounts;
using VALNEVIK.Huxley.UI.Controllers.Utils.TaxCode;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Resources;


// ReSharper disable once CheckNamespace
namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
	public class ActivityDetailController : BaseControllerRootEntity
	<
		IIntActivityService,
		IActivity,
		Model.Facades.TimeBilling.UIActivity
	>
	{
		new public Model.Context.IActivityDetailContext Context
		{
			get { return (Model.Context.IActivityDetailContext)base.Context; }
		}

		/// <summary>
		/// Copied into the container's IsDeleteRegisters when the record is handed over for
		/// processing.
		/// </summary>
		public bool DeleteRegisters { get; set; }

		#region GetBusinessObject

		public override IActivity GetDataObject()
		{
			// No id means there is no stored activity to load, so null is returned instead of
			// querying.
			if (EntInfo.Id == null)
			{
				return null;
			}

			// Asks for the registers of both the current and the previous year, so the facade can
			// set up both.
			var activityDetail = Context.GetContainerObject(
				Convert.ToInt32(EntInfo.Id), 
				(int)TimeBillingTaskRegisterYearIndex.Current, 
				(int)TimeBillingTaskRegisterYearIndex.Previous); 
			
			// A missing container or activity for a known id is reported as object-not-found
			// rather than returned as null.
			if (activityDetail == null || activityDetail.Activity == null)
			{
				throw new HuxleyUIException(API.Enums.UIExceptionCode.UI_EXCEPTION_OBJECT_NOT_FOUND);
			}

			return activityDetail.Activity;
		}

		#endregion

		#region GetNewItem
		public override IActivity GetNewItem()
		{
			return Context.GetNewContainerObject(
				(int)TimeBillingTaskRegisterYearIndex.Current, 
				(int)TimeBillingTaskRegisterYearIndex.Previous).Activity;
		}
		#endregion

		#region OnNewItemCreated()

		/// <summary>
		/// Loaded and newly created records both build their register list from the context's
		/// container object.
		/// </summary>
		protected override void OnAfterDataRecordLoaded(UIActivity dataRecord)
		{
			dataRecord.SetupTimeBillingTaskRegisterList(Context.GetContainerObject());
		}

		protected override void OnAfterDataRecordCreated(UIActivity dataRecord)
		{
			dataRecord.SetupTimeBillingTaskRegisterList(Context.GetContainerObject());
			var parameters = EntInfo.Parameters;
			// Only a single string parameter is used, as the initial ActivityId; any other
			// parameter shape is ignored.
			if (parameters != null && parameters.Length == 1)
			{
				if (parameters[0] is string)
				{
					dataRecord.ActivityId = parameters[0].ToString();
				}
			}
			dataRecord.ActivityName = Languages.ActivityDetail_DefaultName;
		}

		#endregion

		#region Container settings and validations

		protected override void SetContainerWithObjectsToProcess(IObjectContainer container,
		                                                         List<IUIValidationResult> results)
		{
			// A container of another type returns at once, with nothing assigned and no validation
			// results added.
			var activityContainerByMe = container as IActivityDetailContainer;
			if (activityContainerByMe == null)
			{
				return;
			}

			activityContainerByMe.Activity = DataRecord.BusinessObject;
			activityContainerByMe.IsDeleteRegisters = DeleteRegisters;
			// The facade's registers are unwrapped to their business objects before being handed
			// to the container.
			activityContainerByMe.TimeBillingTaskRegistersList = DataRecord.TimeBillingTaskRegistersList.Select(
				t => t.BusinessObject).ToList();
			activityContainerByMe.UnitDescription = Languages.Enum_ActivityDetail_UnitDescription_Hour;
			var validatableLocal = DataRecord as IUIValidatableLocal;
			// Local validation results from the facade are appended to the shared results list.
			results.AddRange(validatableLocal.ValidationResultsLocal());

		}

		#endregion

		protected override void OnProcessContainerSuccess()
		{
			// These ids are stored only after a successful save, so InitializeItem can offer them
			// as defaults later.
			if (DataRecord.IncomeAccount != null)
			{
				Context.SessionStore.SetInt(StoreKeys.TimeBilling_IncomeAccountId, DataRecord.IncomeAccount.Id);
			}
			if (DataRecord.SoldTaxCode != null)
			{
				Context.SessionStore.SetInt(StoreKeys.TimeBilling_SoldTaxCodeId, DataRecord.SoldTaxCode.Id);
			}
		}

		public string GetActivityIDandActivityName()
		{
			// Returns ActivityId, five spaces, then ActivityName, or an empty string if no record
			// is loaded.
			if (IsDataRecordLoaded)
			{
			    return DataRecord.ActivityId + "     " + DataRecord.ActivityName;
			}
			return string.Empty;
		}

		//Reset the Sales, Cost of Sales and Units of every year register to 0
		public void ResetUITimebillingRegisterList(UITimeBillingTaskRegistersList tbtrList)
		{
			foreach (var yeareRegister in tbtrList)
			{
				foreach (var register in yeareRegister.RegisterList)
				{
					register.CostOfSales = 0;
					register.Sales = 0;
					register.Units = 0;
				}
			}
		}

		public void InitializeItem()
		{
			if (DataRecord == null)
			{
				return;
			}
			// Defaults are applied only when both fields are empty; a missing session key yields
			// id 0.
			if (DataRecord.SoldTaxCode == null && DataRecord.IncomeAccount == null)
			{
				DataRecord.SoldTaxCode = this.GetTaxCodeByID(Context.SessionStore.GetInt(StoreKeys.TimeBilling_SoldTaxCodeId, 0));
				DataRecord.IncomeAccount = this.GetAccountByID(Context.SessionStore.GetInt(StoreKeys.TimeBilling_IncomeAccountId, 0));
			}
		}

		public bool UserHasAccessToHistoryTab()
		{
            // Access is granted for any entitlement answer except an explicit No.
            bool userHasCorrectEntitlement =
				Context.CurrentUser.HasEntitlement(SystemEntitlementId.ManageTimeBilling) != HasEntitlement.No;
			return userHasCorrectEntitlement;
		}

	}
}
