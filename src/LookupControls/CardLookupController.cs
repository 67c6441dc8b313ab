/*
 * Builds the filtered, sorted list of card lookups that a lookup control shows, and creates new
 * cards from typed text. The filter settings live in fields: the primary card, the list and lookup
 * types, the foreign-currency options and a CardLookupFilter. Most setters mark the list dirty or
 * call ResetData, so that the base class rebuilds it through GetDataObjectList. That method starts
 * from cached lookup data or a service query, then narrows by card type, primary card, currency
 * and visibility before ordering. GetActiveList filters the built list further, and the
 * PerformEasyAdd overloads insert a card and wrap it in a UICard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Resources;
using HuxleyUIException = VALNEVIK.Huxley.UI.Framework.Exception.HuxleyUIException;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	public class CardLookupController : BaseLookupController<IPresentationLookupService, ICardLookup, UICardLookup, ICard, ICardService>
	{
		private int? _primaryCardId;
		private CardType _primaryCardType;
		private CardSearchType _cardlisttype;
		private CardLookupSearchType _cardlookupsearchtype;
		private bool _showForeignCards;
		private int? _showLocalOrForeignCardCurrencyId;
		private CardLookupFilter _filterType = new CardLookupFilter();

		public int? PrimaryCardId
		{
			get { return _primaryCardId; }
		}

		public CardType PrimaryCardType
		{
			get { return _primaryCardType; }
		}

		/// <summary>
		/// A null card clears the id and type without a reset. A card with the same id as the
		/// current one changes nothing. Only a different id updates the type and forces a rebuild.
		/// </summary>
		public void SetPrimaryCard(UICard card)
		{
			if (card == null)
			{
				_primaryCardId = null;
				_primaryCardType = default(CardType);
			}
			else
			{
				if (_primaryCardId != card.Id)
				{
					_primaryCardType = card.Type;
					_primaryCardId = card.Id;
					_isDataListDirty = true;
					ResetData();
				}
			}
		}

		protected override void OnCacheRefreshEvent(object sender, CacheRefreshEventArgs e)
		{
			if (e.ChangeSet.Contains(SetType.Card))
			{
				_isDataListDirty = true;
			}
		}

		protected override IEnumerable<ICardLookup> GetDataObjectList()
		{
			IEnumerable<ICardLookup> cards;
			bool cached = Context.TryGetLookupData(out cards);
			if (!cached)
			{
				cards = ObjectService.GetAllCardLookups();
			}

			var cardSearchType = _filterType.CardType;
			// Refine the filter as necessary
			if (_filterType.CardType == CardSearchType.WithSameType)
			{
				switch (PrimaryCardType)
				{
					case CardType.Customer:
						cardSearchType = CardSearchType.Customers;
						break;
					case CardType.Supplier:
						cardSearchType = CardSearchType.Suppliers;
						break;
					case CardType.Employee:
						cardSearchType = CardSearchType.Employees;
						break;
					case CardType.Personal:
						cardSearchType = CardSearchType.Personal;
						break;
				}
			}

			// Only the Accounts lookup type uses the type switch. PayRollActiveEmployees filters
			// the same as Employees here; the payroll check happens in GetActiveList. Any other
			// lookup type keeps employees and suppliers.
			if (_filterType.CardLookUpType == CardLookupSearchType.Accounts)
			{
				switch (cardSearchType)
				{
					case CardSearchType.Customers:
						cards = (_filterType.IsActiveOnly) ? cards.Where(a => a.IsVisible && a.Type == CardType.Customer) : cards.Where(a => a.Type == CardType.Customer);
						break;
					case CardSearchType.Suppliers:
						cards = cards.Where(a => a.Type == CardType.Supplier);
						break;
					case CardSearchType.Employees:
						cards = cards.Where(a => a.Type == CardType.Employee);
						break;
					case CardSearchType.PayRollActiveEmployees:
						cards = cards.Where(a => a.Type == CardType.Employee);
						break;
					case CardSearchType.Personal:
						cards = cards.Where(a => a.Type == CardType.Personal);
						break;
					case CardSearchType.ExcludingEmployees:
						cards = cards.Where(x => x.Type != CardType.Employee && x.IsVisible);
						break;
					case CardSearchType.All:
						cards = (_filterType.IsActiveOnly) ? cards.Where(a => a.IsVisible) : cards;
						break;
				}
			}
			else
			{
				// Cached data is filtered in memory. Otherwise the list fetched above is replaced
				// by a separate service query.
				cards = cached ? cards.Where(c => c.Type == CardType.Employee || c.Type == CardType.Supplier) : ObjectService.GetAllEmployeeSupplierLookups();
			}

			// Do as much of the filtering as we can here otherwise we end up with weird restrictions on the query which will kill the performance of the SQL (particularly when SQL Server is not running in hosted mode)
			if (CardsListType == CardSearchType.WithSameType)
			{
				// This checks the CardsListType field, not _filterType.CardType, so the two can
				// disagree after SetFilterType. With no primary card the result becomes null,
				// every later filter is skipped, and the method returns null.
				cards = PrimaryCardId.HasValue ? cards.Where(x => x.Id != PrimaryCardId.Value) : null;
			}

			// A null id compares as false, so there is no currency filter. With id 3, local cards
			// and cards in currency 3 remain, but the next step removes the currency 3 cards again
			// unless ShowForeignCards is true.
			if (cards != null && _showLocalOrForeignCardCurrencyId > 0)
			{
				cards = cards.Where(x => x.ForeignCurrencyId == null || x.ForeignCurrencyId == _showLocalOrForeignCardCurrencyId);
			}
			if (cards != null && _showForeignCards == false)
			{
				cards = cards.Where(x => x.ForeignCurrencyId == null);
			}
			if (cards != null && _filterType.IsActiveOnly)
			{
				cards = cards.Where(a => a.IsVisible);
			}

			// Use the preference to order by Name or CompanyName...
			if (cards != null && cards.Count() > 1)
			{
				// Count() runs the query once before ordering. Individuals sort by "Name, Name2"
				// and companies by CompanyName, so the two kinds interleave alphabetically.
				return (UserPreferences.SearchCustomersById)
					? cards.OrderBy(x => x.Identifier)
					: cards.OrderBy(x => (x.IsIndividual) ? x.Name + ", " + x.Name2 : x.CompanyName);
			}

			return cards;
		}

		/// <summary>
		/// The setter always copies the value into the current filter, even when it is unchanged.
		/// This keeps a filter passed to SetFilterType in step with the field, but only a real
		/// change marks the list dirty.
		/// </summary>
		public CardSearchType CardsListType
		{
			set
			{
				if (_cardlisttype != value)
				{
					_cardlisttype = value;
					_isDataListDirty = true;
				}
				_filterType.CardType = _cardlisttype;
			}
			get { return _cardlisttype; }
		}

		/// <summary>
		/// Neither marks the list dirty nor resets it, so the new value takes effect only at the
		/// next rebuild.
		/// </summary>
		public CardLookupSearchType CardLookupListType
		{
			set
			{
				_cardlookupsearchtype = value;
				_filterType.CardLookUpType = _cardlookupsearchtype;
			}
			get { return _cardlookupsearchtype; }
		}

		public bool ShowForeignCards
		{
			set
			{
				_showForeignCards = value;
				ResetData();
			}
			get { return _showForeignCards; }
		}

		public int? ShowLocalOrForeignCardCurrencyId
		{
			set
			{
				_showLocalOrForeignCardCurrencyId = value;
				ResetData();
			}
			get
			{
				return _showLocalOrForeignCardCurrencyId;
			}
		}

		/// <summary>
		/// The comparison is by reference. Passing the same instance again after changing its
		/// properties does not trigger a rebuild.
		/// </summary>
		public void SetFilterType(CardLookupFilter filterType)
		{
			if (filterType == null)
				return;

			if (!ReferenceEquals(_filterType, filterType))
			{
				_filterType = filterType;
				_isDataListDirty = true;
				ResetData();
			}
		}

		/// <summary>
		/// Returns null when no list has been built. Both branches return a new list rather than
		/// DataList itself.
		/// </summary>
		public IList GetActiveList()
		{
			if (DataList != null)
			{
				if (CardsListType == CardSearchType.PayRollActiveEmployees)
				{
					var activeList = new List<UICardLookup> { };
					foreach (UICardLookup card in DataList)
					{
						ICardLookup entity = card.BusinessObject;
						if (entity == null)
						{
							// A card with no business object is skipped, and iteration moves on
							// to the next card.
							continue;
						}
						// For the payroll list, a card is kept only if it is visible, has payroll
						// details and has no termination details. Each card repeats the cached
						// lookup fetch.
						var employeePayRollDetails = GetEmployeePayrollDetailsById(entity.Id);
						if (entity.IsVisible && employeePayRollDetails != null)
						{
							if (employeePayRollDetails.TerminationDetailsId == null)
							{
								activeList.Add(card);
							}
						}
					}
					return activeList.ToList();
				}
				return DataList.Where(x => x.IsVisible).ToList();
			}
			return null;
		}

		/// <summary>
		/// Queries for the EmployeePayrollDetailsLookup which has the same ID.
		/// </summary>
		private IEmployeePayrollDetailsLookup GetEmployeePayrollDetailsById(int employeeId)
		{
			IEnumerable<IEmployeePayrollDetailsLookup> results;
			bool isCacheValid = Context.TryGetLookupDataWithRefresh(out results);

			// An invalid cache throws instead of returning null, so GetActiveList fails as a whole
			// rather than skipping cards.
			if (!isCacheValid)
			{
				throw new HuxleyUIException(UIExceptionCode.InternalError);
			}

			return results.FirstOrDefault(c => c.EmployeeId == employeeId);
		}

		/// <summary>
		/// A null sourceText throws on Trim before the try block. The card is made visible before
		/// Insert, and a validation failure is handled and yields null.
		/// </summary>
		public UICard PerformEasyAdd(string sourceText)
		{
			var ts = Context.CreateService<IEasyAddCardService>();
			string name = sourceText.Trim();
			string letter = Languages.JobDetail_DefaultJobName;

			try
			{
				ICard card = ts.GetNewItem(name, letter);
				card.IsVisible = true;
				card = ts.Insert(card);
				return new UICard(card);
			}
			catch (HuxleyValidationException ex)
			{
				HandleValidationException(ex);
			}
			return null;
		}

		public UICard PerformEasyAdd(string sourceText, CardType selectedType)
		{
			var ts = Context.CreateService<IEasyAddCardService>();
			string name = sourceText.Trim();
			CardType type;
			ICard card = null;
			// A list type that names a single card type overrides selectedType. For example, with
			// Suppliers listed and Customer selected, a supplier is created.
			switch (CardsListType)
			{
				case CardSearchType.Customers:
					type = CardType.Customer;
					break;
				case CardSearchType.Suppliers:
					type = CardType.Supplier;
					break;
				case CardSearchType.Employees:
					type = CardType.Employee;
					break;
				case CardSearchType.Personal:
					type = CardType.Personal;
					break;
				default:
					type = selectedType;
					break;
			}

			try
			{
				switch (type)
				{
					// New customers and suppliers default their invoice or purchase delivery to
					// Email.
					case CardType.Customer:
						card = ts.GetNewCustomer(name, false);
						var customer = card as ICustomer;
						if (customer != null)
						{
							customer.SellingDetails.InvoiceDelivery = DocumentAction.Email;
						}
						break;

					case CardType.Supplier:
						card = ts.GetNewSupplier(name, false);
						var supplier = card as ISupplier;
						if (supplier != null)
						{
							supplier.BuyingDetails.PurchaseDelivery = DocumentAction.Email;
						}
						break;

					case CardType.Employee:
						card = ts.GetNewEmployee(name, true);
						break;

					case CardType.Personal:
						card = ts.GetNewPersonal(name, true);
						break;
				}
				// A type outside the four cases leaves card null, so nothing is inserted.
				if (card == null)
				{
					return null;
				}
				card = ts.Insert(card);
				return new UICard(card);
			}
			catch (HuxleyValidationException ex)
			{
				HandleValidationException(ex);
			}
			return null;
		}

		/// <summary>
		/// otherInfo is ignored; the lookup always goes through the service by id.
		/// </summary>
		public override ICardLookup GetLookupById(int id, params object[] otherInfo)
		{
			return GetLookupById(ObjectService, id);
		}

		public static ICardLookup GetLookupById(IPresentationLookupService service, int id)
		{
			return service.GetCardLookupById(id);
		}

		public bool SearchCustomersById
		{
			// This is false when no preferences are loaded.
			get { return (UserPreferences != null && UserPreferences.SearchCustomersById); }
		}
	}
}
