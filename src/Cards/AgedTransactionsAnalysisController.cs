/*
 * Loads and shows the aged analysis of one contact card's outstanding transactions: grid rows,
 * four period totals, their captions and a single-series chart. Each load clears the context's
 * cached aged-analysis set, fetches data for the card id, the card type and whether the selected
 * method is term-based, rebuilds AgedAnalysis, and either marks the chart empty or clears the
 * series cache. Changing SelectedAgeingMethod calls ResetData. After a load, change notices for
 * CompanyPreferences and AgedAnalysis refresh the bound captions and series. All supplier and
 * customer differences go through Behavior, which must be set before any of this runs.
 */
using System.Collections.Generic;
using System.Linq;

using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.ModelProperties;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Utilities.Reflection;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	using Helpers;

	public class AgedTransactionsAnalysisController : BaseControllerBusinessObject<IAgedTransactionsAnalysisContainerService, IAgedTransactionItem, UIAgedTransactionItem>
	{
		private UIAgedAnalysis _agedAnalysis;
		private IEnumerable<IChartSeriesInfo> _chartSeries;
		private int _selectedAgeingMethod;

		/// <summary>
		/// The public constructor chains here too, so every instance loads its data on a background
		/// worker.
		/// </summary>
		protected AgedTransactionsAnalysisController()
		{
			this.LoadDataOnBackgroundWorker = true;
		}

		protected IAgedAnalysisBehavior Behavior { get; set; }

		public AgedTransactionsAnalysisController(IAgedAnalysisBehavior behavior)
			: this()
		{
			this.Behavior = behavior;
		}

		public IAgedTransactionsAnalysisContext Context
		{
			get
			{
				return (IAgedTransactionsAnalysisContext)base.Context;
			}
		}

		public IChart Chart { get; set; }

		public virtual string FormCaption
		{
			get
			{
				return null;
			}
		}

		public virtual string ColumnDateCaption
		{
			get
			{
				return null;
			}
		}

		public virtual string ColumnNumberCaption
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Each read recomputes the caption from the company preferences, the term flag and the
		/// client's current time.
		/// </summary>
		[DependsOn("CompanyPreferences")]
		public string Period1Caption
		{
			get
			{
				return Behavior.AgeingHelper.GetAgeingPeriod1Caption(IsTermMethod, this.CompanyPreferences, DateUtility.NowForClient());
			}
		}

		[DependsOn("CompanyPreferences")]
		public string Period2Caption
		{
			get
			{
				return Behavior.AgeingHelper.GetAgeingPeriod2Caption(IsTermMethod, this.CompanyPreferences, DateUtility.NowForClient());
			}
		}

		[DependsOn("CompanyPreferences")]
		public string Period3Caption
		{
			get
			{
				return Behavior.AgeingHelper.GetAgeingPeriod3Caption(IsTermMethod, this.CompanyPreferences, DateUtility.NowForClient());
			}
		}

		[DependsOn("CompanyPreferences")]
		public string Period4Caption
		{
			get
			{
				return Behavior.AgeingHelper.GetAgeingPeriod4Caption(IsTermMethod, this.CompanyPreferences, DateUtility.NowForClient());
			}
		}

		protected override void OnAfterInitializedController()
		{
			base.OnAfterInitializedController();

			// The id is later cast to int as the contact id, so a missing id is rejected up front.
			if (this.EntInfo.Id == null)
			{
				throw new System.ArgumentException("Expecting card's id as EntityId", "EntityId");
			}

			// Parameter 0 is passed unchanged to the aged-analysis query, so it may only be
			// Customer or Supplier.
			if (this.EntInfo.GetParameter<CardType>(0) != CardType.Customer
					&& this.EntInfo.GetParameter<CardType>(0) != CardType.Supplier)
			{
				throw new System.ArgumentException("Expecting params[0] as CardType. Only Supplier and Customer supported.", "CardType");
			}
		}

		public UIAgedAnalysis AgedAnalysis
		{
			get
			{
				// Until the first load, this builds the model lazily with the parameterless
				// ConstructUIModel; GetDataObjectList then overwrites the field with a model built
				// from fetched data.
				return this._agedAnalysis ?? (this._agedAnalysis = this.ConstructUIModel<IAgedAnalysis, UIAgedAnalysis>());
			}
		}

		[DependsOn("AgedAnalysis")]
		public IEnumerable<IChartSeriesInfo> ChartSeries
		{
			get
			{
				// A null cache means build now, which needs Chart; the empty sequence set during a
				// load stays cached, so no series appears.
				return _chartSeries ?? (_chartSeries = PopulateSeriesInfo());
			}
		}

		protected override IEnumerable<IAgedTransactionItem> GetDataObjectList()
		{
			Context.ResetCachedObjects(Huxley.API.Enums.SetType.AgedAnalysis);
			var contactId = (int)EntInfo.Id;

			var agedTransactionsAnalysisContainerService = Context.GetCardAgedTransactionsAnalysis(
				contactId,
				EntInfo.GetParameter<CardType>(0),
				IsTermMethod);

			// Replaces the model on every load so the totals and the rows come from the same
			// fetch.
			this._agedAnalysis = this.ConstructUIModel<IAgedAnalysis, UIAgedAnalysis>(agedTransactionsAnalysisContainerService.AgedAnalysis);

			// Example: totals 0, 0, 0, 0 give an empty series; totals 0, 150, 0, 0 give null, so
			// ChartSeries rebuilds with current captions and colors.
			this._chartSeries = (this._agedAnalysis.Period1Total == 0
					&& this._agedAnalysis.Period2Total == 0
					&& this._agedAnalysis.Period3Total == 0
					&& this._agedAnalysis.Period4Total == 0)
					? Enumerable.Empty<IChartSeriesInfo>()
					: null;

			return agedTransactionsAnalysisContainerService.AgedAnalysis.Transactions;
		}

		private IEnumerable<IChartSeriesInfo> PopulateSeriesInfo()
		{
			if (this.Chart == null)
			{
				// Chart must be assigned before ChartSeries is first read while its cache is null.
				throw new System.ArgumentException("Controller need Controller.Chart in order to generate series info", ObjectDescriber.GetName<IChart>(() => this.Chart));
			}

			var info = this.Chart.CreateNewSeriesInfo();
			// Key and Value name the KeyValuePair members of the data source below: the captions
			// become arguments and the totals become values.
			info.ArgumentDataMember = "Key";
			info.ValueDataMember = "Value";
			info.Name = "Aged Analysis";
			info.DataSource = PopulateSeriesDataSource();
			// The colors follow the selected method, one per period entry.
			info.Colors = Behavior.GetSeriesColor(SelectedAgeingMethod);

			return new[] { info };
		}

		private IList<KeyValuePair<string, decimal>> PopulateSeriesDataSource()
		{
			// Entries run from period 1 to 4, in the same order as the four colors from Behavior.
			return new[]
						{ 
							new KeyValuePair<string, decimal>(Period1Caption, AgedAnalysis.Period1Total),
							new KeyValuePair<string, decimal>(Period2Caption, AgedAnalysis.Period2Total),
							new KeyValuePair<string, decimal>(Period3Caption, AgedAnalysis.Period3Total),
							new KeyValuePair<string, decimal>(Period4Caption, AgedAnalysis.Period4Total)
						};
		}

		/// <summary>
		/// execute after data are loaded to the list
		/// </summary>
		protected override void OnAfterDataListLoaded(UIModelList<UIAgedTransactionItem, IAgedTransactionItem> list)
		{
			// Raising these refreshes bindings to both properties and to the properties marked
			// DependsOn them.
			this.InvokePropertyChanged(this, ObjectDescriber.GetName<IUICompanyPreferences>(() => this.CompanyPreferences));
			this.InvokePropertyChanged(this, ObjectDescriber.GetName<UIAgedAnalysis>(() => this.AgedAnalysis));
		}

		public IDictionary<int, string> GetAgeingMethods(System.Action<string> displayMember, System.Action<string> valueMember)
		{
			// Tells the bound list to show each dictionary Value and use its Key as the selected
			// method id.
			displayMember.Invoke("Value");
			valueMember.Invoke("Key");
			return Behavior.AgeingMethods;
		}

		public int SelectedAgeingMethod
		{
			get
			{
				return _selectedAgeingMethod;
			}
			set
			{
				// Setting the same value returns early, so no reload takes place.
				if (_selectedAgeingMethod == value)
				{
					return;
				}

				_selectedAgeingMethod = value;
				// Reset because both the fetch and the term flag depend on the method.
				this.ResetData();
			}
		}

		internal bool IsTermMethod
		{
			get
			{
				// The field starts at 0; Behavior alone decides whether that id is term-based.
				return Behavior.IsTermMethod(this.SelectedAgeingMethod);
			}
		}

		public void LaunchTransactionForm(UIAgedTransactionItem agedTransactionItem)
		{
			Behavior.LaunchTransactionForm(agedTransactionItem);
		}
	}
}
