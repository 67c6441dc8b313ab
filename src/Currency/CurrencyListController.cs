/*
 * Lists the foreign currencies and edits their exchange rate and active flag; the list loads on a
 * background worker. When live rates are on, the list comes from a container built from the cache;
 * otherwise it comes from the context's container object. The local currency is filtered out and
 * the rest are sorted by code. Single-field edits go straight through the currency service and
 * reload the list. A batch save puts the dirty, savable rows into the container and refreshes the
 * currency and bank account caches once it succeeds.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Currency
{
	using System.Collections.Generic;
	using System.Linq;
	using VALNEVIK.Huxley.API.Core;
	using VALNEVIK.Huxley.API.Entities;
	using VALNEVIK.Huxley.API.Enums;
	using VALNEVIK.Huxley.API.Services.Core;
	using VALNEVIK.Huxley.API.Services.Entities;
	using VALNEVIK.Huxley.ApplicationServices.Container;
	using VALNEVIK.Huxley.ApplicationServices.Container.API;
	using VALNEVIK.Huxley.UI.API.Base;
	using VALNEVIK.Huxley.UI.API.Enums;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Model.Context;
	using VALNEVIK.Huxley.UI.Model.Facades.Currency;
	using VALNEVIK.Huxley.UI.Model.Facades.Base;


	public class CurrencyListController : BaseControllerBusinessObject<ICurrencyService, ICurrency, UICurrency>
	{
		private ICurrencyListContext Context
		{
			get
			{
				return base.Context as ICurrencyListContext; // Cache based context
			}
		}

		public bool ShowInactive { get; set; }

		public CurrencyListController()
		{
			this.LoadDataOnBackgroundWorker = true;
		}

		public bool UseLiveCurrencyRates
		{
			get
			{
				// Missing company preferences count as live rates being off.
				return this.Context.CompanyPreferences?.UseLiveCurrencyRates ?? false;
			}
		}

		protected override IEnumerable<ICurrency> GetDataObjectList()
		{
			ICurrencyListContainer container;

			if (this.UseLiveCurrencyRates)
			{
				container = new CurrencyListContainer();

				container.LocalCurrencyCode = this.Context.CompanySettings.LocalCurrencyFormat.CurrencyCode;
				container.LocalCurrencyName = this.Context.CompanySettings.LocalCurrencyFormat.CurrencyName;
				container.CurrencyList = this.Context.Cache.GetItemList<ICurrency>().ToList();
			}
			else
			{
				container = this.Context.GetContainerObject();
			}

			// Ordinal equality removes only the row whose code matches the local code exactly:
			// with a local currency of AUD, the AUD row is dropped and the rest are ordered by
			// code.
			return container.CurrencyList
				.Where(c => !string.Equals(c.Code, container.LocalCurrencyCode))
				.OrderBy(c => c.Code);
		}

		protected override void OnAfterDataListLoaded(UIModelList<UICurrency, ICurrency> list)
		{
			base.OnAfterDataListLoaded(list);

			// Each loaded row is given the object service through SetValidator.
			foreach (var item in list)
			{
				item.SetValidator(this.ObjectService);
			}
		}

		public string GetLocalCurrencyName()
		{
			return this.Context.GetContainerObject().LocalCurrencyName;
		}

		public string GetLocalCurrencyCode()
		{
			return this.Context.GetContainerObject().LocalCurrencyCode;
		}

		public IEnumerable<UILocalCurrencySummary> LocalDataList
		{
			get
			{
				return new List<UILocalCurrencySummary>().AsEnumerable();
			}
		}

		public void RefreshCurrencies()
		{
			this.DataList.ReloadItems(this.GetDataObjectList());
		}

		public void UpdateExchangeRate(int currencyId, decimal newExchangeRate)
		{
			this.UpdateCurrency(currencyId, f => f.ManualExchangeRate = newExchangeRate);
		}

		public void SetVisible(int id, bool visible)
		{
			this.UpdateCurrency(id, c => c.IsActive = visible);
		}

		/// <summary>
		/// Fetches the stored record by id, applies the change, writes it back and reloads the
		/// whole list. Each call makes a new service through CurrencyService.
		/// </summary>
		private void UpdateCurrency(int currencyId, System.Action<ICurrency> action)
		{
			var currencyService = this.CurrencyService;

			var currency = currencyService.GetItemById(currencyId);

			action(currency);

			currencyService.UpdateItem(currency);

			this.RefreshCurrencies();
		}

		protected override IDeletingService GetDeletingService()
		{
			return this.CurrencyService;
		}

		private ICurrencyService CurrencyService
		{
			get
			{
				return this.Context.CreateService<ICurrencyService>(false);
			}
		}

		protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
		{
			base.SetContainerWithObjectsToProcess(container, results);

			var cont = container as ICurrencyListContainer;

			if (cont == null)
			{
				return;
			}

			// Nothing is added if the container isn't a currency list container or the list is
			// read-only. Otherwise only rows that are dirty and can be saved are sent, and their
			// local validation results go into the shared results list.
			if (!this.DataList.AllowEdit)
			{
				return;
			}

			var currencyList = this.DataList.Where(t => t.IsDirty && t.CanPerformSave).ToList();

			cont.CurrencyList = currencyList.Select(a => a.BusinessObject).ToList();

			results.AddRange(currencyList.SelectMany(a => a.ValidationResultsLocal()));
		}

		protected override void SaveChangesOnAfterSaveSuccess()
		{
			base.SaveChangesOnAfterSaveSuccess();

			this.Context.RefreshCache(SetType.Currency, SetType.BankAccount);
		}
	}
}
