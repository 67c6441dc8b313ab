/*
 * Lists activity log summaries for one provider card and a date range, loading them on a
 * background worker. Deleting goes through the activity slip service. The date range comes from a
 * lazily built ActivityLogFilter, seeded from the session store. ActivityLogFilter is serializable
 * and raises PropertyChanged when its values change.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Registers;
using VALNEVIK.Huxley.UI.Controllers.Utils.Errors;
using VALNEVIK.Huxley.UI.Controllers.Utils.TimeBilling;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
	public class ActivityLogController : BaseControllerBusinessObject
		<
		IPresentationTimeBillingService,
		IActivityLogSummary,
		Model.Facades.TimeBilling.UIActivityLogSummary
		>
	{
		private VALNEVIK.Huxley.UI.Model.Context.ActivityLogContext Context
		{
			get
			{
				return base.Context as VALNEVIK.Huxley.UI.Model.Context.ActivityLogContext;
			}
		}

		public ActivityLogController() : base()
		{
			// Makes the base class load the list on a background worker.
			LoadDataOnBackgroundWorker = true;
		}

		protected override IEnumerable<IActivityLogSummary> GetDataObjectList()
		{
			// ToDate is passed through DateUtility.GetEndOfDay before the query; the other filter
			// values are passed as they are.
			var container = Context.GetActivityLogContainer(ActivityLogSummaryFilter.ProviderCardId, ActivityLogSummaryFilter.FromDate, DateUtility.GetEndOfDay(ActivityLogSummaryFilter.ToDate));
			
			// With no container the list result is null, not an empty sequence.
			if (container == null)
			{
				return null;
			}
			
			return container.ActivityLogSummary;
		}

		/// <summary>
		/// Kept apart from ActivityLogSummaryFilter and only set through SetSearchFilter;
		/// GetDataObjectList does not read it.
		/// </summary>
		private ActivityLogFilter _searchFilter;
		internal ActivityLogFilter SearchFilter
		{
			get
			{
				return _searchFilter;
			}
		}

		public void SetSearchFilter(ActivityLogFilter filter)
		{
			_searchFilter = filter;
		}

		private ActivityLogFilter _activityLogSummaryFilter = null;
		public ActivityLogFilter ActivityLogSummaryFilter
		{
			get
			{
				// Built on first read, with the stored dates or, failing those, the first day of
				// this month through today.
				if (_activityLogSummaryFilter == null){
					_activityLogSummaryFilter = new ActivityLogFilter
					{
						FromDate = Context.SessionStore.GetDateTime(StoreKeys.Activity_LogSummary_FromDate, DateUtility.GetFirstDayOfThisMonth(DateUtility.TodayForClient())),
						ToDate = Context.SessionStore.GetDateTime(StoreKeys.Activity_LogSummary_ToDate, DateUtility.TodayForClient())
					};
				}

				return _activityLogSummaryFilter;
			}
			set
			{
				this._activityLogSummaryFilter = value;
				// Data is reset only if a list has already been loaded; before that the new filter
				// is used at the first load.
				if (this.IsDataListLoaded)
				{
					ResetData();
				}
			}
		}

		private IActivitySlipService ActivitySlipService
		{
			get
			{
				// Each read asks the context to create the service.
				return Context.CreateService<IActivitySlipService>(false);
			}
		}

		protected override IDeletingService GetDeletingService()
		{
			return this.ActivitySlipService;
		}

	}

	/// <summary>
	/// The event's backing field is NonSerialized, so a deserialized copy starts with no handlers.
	/// </summary>
	[Serializable]
	public class ActivityLogFilter : System.ComponentModel.INotifyPropertyChanged
	{
		private DateTime _fromDate;
		private DateTime _toDate;
		private int _providerCardId;

		public ActivityLogFilter()
		{
			this.ProviderCardId = 0;
		}

		public DateTime FromDate
		{
			get
			{
				return _fromDate;
			}
			set
			{
				// Raises PropertyChanged only when the date actually changes.
				if (_fromDate != value)
				{
					_fromDate = value;
					if (PropertyChanged != null)
					{
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FromDate"));
					}
				}
			}
		}

		public DateTime ToDate
		{
			get
			{
				return _toDate;
			}
			set
			{
				DateTime value1 = value;
				if (_toDate != value1)
				{
					_toDate = value1;
					if (PropertyChanged != null)
					{
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ToDate"));
					}
				}
			}
		}

		[field: NonSerialized]
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public int ProviderCardId
		{
			get
			{
				return _providerCardId;
			}
			// Unlike the dates, this raises PropertyChanged on every assignment, even when the
			// value is unchanged.
			set
			{
				_providerCardId = value;
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ProviderCardId"));
				}
			}
		}
	}
}
