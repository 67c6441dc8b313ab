/*
 * Holds the supplier-side choices that the aged-transactions controller hands off: which ageing
 * methods it offers, which one is term-based, the chart colors for each method, and how a row
 * opens its transaction. Method ids are the hash codes of PayablesAgingMethod values, so the
 * dictionary keys, IsTermMethod and GetSeriesColor all compare against the same numbers. The
 * window command comes from the constructor, or else it is built on first use from the
 * controller's Presenter and Context.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	using System.Drawing;

	using VALNEVIK.Huxley.UI.Model.Facades.Cards;

	internal class AgedPayableBehavior : IAgedAnalysisBehavior
	{
		private readonly AgedPayableAnalysisController _controller;
		private IShowSalesWindowCommand _showSalesWindowCommand;

		/// <summary>
		/// With this constructor _controller stays null; the lazy getter reads the controller only
		/// when no command was supplied here.
		/// </summary>
		internal AgedPayableBehavior(IShowSalesWindowCommand showSalesWindowCommand)
		{
			_showSalesWindowCommand = showSalesWindowCommand;
		}

		internal AgedPayableBehavior(AgedPayableAnalysisController controller)
		{
			this._controller = controller;
		}

		private IShowSalesWindowCommand ShowSalesWindowCommand
		{
			get
			{
				// Built on first use and then reused for every later launch.
				return this._showSalesWindowCommand
						?? (this._showSalesWindowCommand = new ShowSalesWindowCommand(this._controller.Presenter, this._controller.Context));
			}
		}

		public IAgeingPeriodHelper AgeingHelper
		{
			get
			{
				return AgeingPeriodHelper.Instance;
			}
		}

		public IDictionary<int, string> AgeingMethods
		{
			get
			{
				// A new dictionary is returned on each read.
				return new Dictionary<int, string>
				{
					{ PayablesAgingMethod.StandardBasedOnPODate.GetHashCode(), Languages.BusinessInsights_AgedPayables_AgeingMethod_NumOfDaysSincePODate },
					{ PayablesAgingMethod.UsingPurchaseTerms.GetHashCode(), Languages.BusinessInsights_AgedPayables_AgeingMethod_DaysOverdueUsingPurchaseTerms }
				};
			}
		}

		public bool IsTermMethod(int methodId)
		{
			return methodId == PayablesAgingMethod.UsingPurchaseTerms.GetHashCode();
		}

		/// <summary>
		/// Returns four colors, one per ageing period bar; the first three share one shade and the
		/// fourth is darker. Any id other than the terms method gets the blue set.
		/// </summary>
		public Color[] GetSeriesColor(int methodId)
		{
			if (methodId == PayablesAgingMethod.UsingPurchaseTerms.GetHashCode())
			{
				return new[]
									{
										Color.FromArgb(164, 96, 133), 
										Color.FromArgb(164, 96, 133), 
										Color.FromArgb(164, 96, 133), 
										Color.FromArgb(106, 046, 95), 
									};
			}

			return new[]
						{
							Color.FromArgb(90, 148, 214),
							Color.FromArgb(90, 148, 214),
							Color.FromArgb(90, 148, 214),
							Color.FromArgb(075, 093, 165),
						};
		}

		public void LaunchTransactionForm(UIAgedTransactionItem item)
		{
			// A null item opens nothing.
			if (item == null)
			{
				return;
			}

			ShowSalesWindowCommand.Execute(item.RecordId);
		}
	}
}
