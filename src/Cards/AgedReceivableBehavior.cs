/*
 * Holds the customer-side choices that the aged-transactions controller hands off: which ageing
 * methods it offers, which one counts as term-based, the chart colors for each method, and how a
 * row opens its transaction. Method ids are the hash codes of ReceivablesAgingMethod values, so
 * the dictionary keys, IsTermMethod and GetSeriesColor all match on the same numbers. The window
 * command comes from the constructor, or else it is built on first use from the controller's
 * Presenter and Context.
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

	internal class AgedReceivableBehavior : IAgedAnalysisBehavior
	{
		private IShowSalesWindowCommand _showSalesWindowCommand;
		private readonly AgedReceivableAnalysisController _controller;

		public IAgeingPeriodHelper AgeingHelper
		{
			get
			{
				return AgeingPeriodHelper.Instance;
			}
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

		internal AgedReceivableBehavior(AgedReceivableAnalysisController controller)
		{
			this._controller = controller;
		}

		/// <summary>
		/// With this constructor _controller stays null; the lazy getter reads the controller only
		/// when no command was supplied here.
		/// </summary>
		internal AgedReceivableBehavior(IShowSalesWindowCommand showSalesWindowCommand)
		{
			_showSalesWindowCommand = showSalesWindowCommand;
		}

		public IDictionary<int, string> AgeingMethods
		{
			get
			{
				// A new dictionary is returned on each read.
				return new Dictionary<int, string> 
					{
						{ ReceivablesAgingMethod.StandardBasedOnInvoiceDate.GetHashCode(), Languages.BusinessInsights_AgedPayables_AgeingMethod_NumOfDaysSinceInvoiceDate },
						{ ReceivablesAgingMethod.UsingInvoiceTerms.GetHashCode(), Languages.BusinessInsights_AgedPayables_AgeingMethod_DaysOverdueUsingInvoiceTerms }
					};
			}
		}

		public bool IsTermMethod(int methodId)
		{
			return methodId == ReceivablesAgingMethod.UsingInvoiceTerms.GetHashCode();
		}

		/// <summary>
		/// Returns four colors, one per ageing period bar; the first three share one shade and the
		/// fourth is darker. Any id other than the terms method gets the green set.
		/// </summary>
		public Color[] GetSeriesColor(int methodId)
		{
			if (methodId == ReceivablesAgingMethod.UsingInvoiceTerms.GetHashCode())
			{
				return new[]
									{
										Color.FromArgb(0237, 0216, 144), 
										Color.FromArgb(0237, 0216, 144), 
										Color.FromArgb(0237, 0216, 144), 
										Color.FromArgb(0126, 118, 33), 
									};
			}

			return new[]
						{
							Color.FromArgb(190, 219, 80),
							Color.FromArgb(190, 219, 80),
							Color.FromArgb(190, 219, 80),
							Color.FromArgb(104, 120, 43),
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
