/*
 * Three controllers feed business-insight views from the presentation business insights service,
 * each turning on background loading in its constructor. The accounts controller lists accounts
 * and graph data for its AccountsType and fills each graph row's description with text localised
 * for the product profile. The bank and credit card controller caches the two subtype totals,
 * refetches both after a data reset and builds a two-row summary graph from them. The profit
 * margin controller requests item margins starting one year before the start of the current
 * financial year.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities.Entities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts.BusinessInsights;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts.BusinessInsights
{
	public class BusinessInsightsAccountsController : BaseControllerObjects
															<IPresentationBusinessInsightsService
																, IBusinessInsightsAccountsByTypeSummary
																, UIBusinessInsightsAccountsSummary>
	{
		public bool SummaryAnalysisMode { get; set; }

		public AccountType AccountsType { get; set; }

		public BusinessInsightsAccountsController()
		{
			LoadDataOnBackgroundWorker = true;
		}

		/// <summary>
		/// AccountsType must be set before data loads, because it selects which accounts are
		/// listed.
		/// </summary>
		protected override IEnumerable<IBusinessInsightsAccountsByTypeSummary> GetDataObjectList()
		{
			return GetAccountList(AccountsType);
		}

		public IEnumerable<IBusinessInsightsAccountsByTypeSummary> GetAccountList(AccountType accountType)
		{
			return ObjectService.GetAccountsByType(accountType);
		}

		public decimal GetTotalAccountBalanceByType(AccountType accountType)
		{
			return ObjectService.GetTotalAccountBalanceByType(accountType);
		}

		/// <summary>
		/// Service results are wrapped as UI models, and each row's Description is then overwritten
		/// with localised text for its account type.
		/// </summary>
		public IEnumerable<UIBusinessInsightsAccountGraphByTypeSummary> GetAccountGraphByType()
		{
			var result = ConstructUIModelList
				<IBusinessInsightsAccountGraphByTypeSummary,
					UIObjectList<UIBusinessInsightsAccountGraphByTypeSummary, IBusinessInsightsAccountGraphByTypeSummary>,
					UIBusinessInsightsAccountGraphByTypeSummary>(ObjectService.GetAccountGraphByType(AccountsType));

			foreach (var data in result)
			{
				data.Description = data.Type.GetLocalisedText(Context.ProductProfile);
			}
			return result;
		}
	}

	public class BusinessInsightsBankingCreditCardAccountsController : BaseControllerObjects
																		<IPresentationBusinessInsightsService
																			, IBusinessInsightsBankAccountCreditCardSummary
																			, UIBusinessInsightsBankAccountCreditCardSummary>
	{
		/// <summary>
		/// Null means the bank total has not been fetched yet.
		/// </summary>
		private decimal? _totalCash;

		public BusinessInsightsBankingCreditCardAccountsController()
		{
			LoadDataOnBackgroundWorker = true;
		}

		private decimal? _totalCreditCard;

		public decimal TotalCash
		{
			// The first read fetches and stores the bank total; later reads reuse it until
			// OnResetData refetches it.
			get { return _totalCash.HasValue ? _totalCash.Value : (_totalCash = ObjectService.GetTotalAccountBalanceBySubType(SubAccountType.Bank)).Value; }
		}

		public decimal TotalCreditCard
		{
			get
			{
				return _totalCreditCard.HasValue
					? _totalCreditCard.Value
					: (_totalCreditCard = ObjectService.GetTotalAccountBalanceBySubType(SubAccountType.CreditCard)).Value;
			}
		}

		private List<UIBusinessInsightsBankAccountCreditCardGraphSummary> _summaryGraph;

		/// <summary>
		/// Each read builds a new list with the bank total first and the credit card total second,
		/// under fixed labels.
		/// </summary>
		public List<UIBusinessInsightsBankAccountCreditCardGraphSummary> SummaryGraph
		{
			get
			{
				_summaryGraph = new List<UIBusinessInsightsBankAccountCreditCardGraphSummary>();
				_summaryGraph.Add(new UIBusinessInsightsBankAccountCreditCardGraphSummary("Bank Accounts", TotalCash));
				_summaryGraph.Add(new UIBusinessInsightsBankAccountCreditCardGraphSummary("Credit Cards", TotalCreditCard));

				return _summaryGraph;
			}
		}

		protected override IEnumerable<IBusinessInsightsBankAccountCreditCardSummary> GetDataObjectList()
		{
			return ObjectService.GetBankAccountCreditCard();
		}

		/// <summary>
		/// After the base reset, both totals are refetched at once, so TotalCash and
		/// TotalCreditCard reflect the new data rather than stale cached values.
		/// </summary>
		protected override void OnResetData(bool repopulateOnly)
		{
			base.OnResetData(repopulateOnly);
			_totalCash = ObjectService.GetTotalAccountBalanceBySubType(SubAccountType.Bank);
			_totalCreditCard = ObjectService.GetTotalAccountBalanceBySubType(SubAccountType.CreditCard);
		}
	}

	public class BusinessInsightsItemProfitMarginController : BaseControllerObjects
																<IPresentationBusinessInsightsService
																	, IBusinessInsightsItemProfitMarginSummary
																	, UIBusinessInsightsItemProfitMarginSummary>
	{
		public BusinessInsightsItemProfitMarginController()
		{
			LoadDataOnBackgroundWorker = true;
		}

		protected override IEnumerable<IBusinessInsightsItemProfitMarginSummary> GetDataObjectList()
		{
			// The start of the financial year from the current fiscal year and last fiscal month
			// is moved back one year. If the helper gives 1 July of one year, margins are
			// requested from 1 July of the year before.
			var startOfFinancialYear = DateUtility.GetStartOfFinancialYear(CurrentFinancialYear, LastFinancialMonth).AddYears(-1);
			return ObjectService.GetItemProfitMargin(startOfFinancialYear);
		}

		public int CurrentFinancialYear
		{
			get { return Context.AccountingProperties.CurrentFiscalYear; }
		}

		public int LastFinancialMonth
		{
			get { return Context.AccountingProperties.LastFiscalMonth; }
		}

	}
}
