/*
 * Supplies the card list by running the card service's advanced search with the settings in
 * CardAdvanceFilterSettings, then sorting the results. The filter type chosen through
 * SetFilterType fixes both the CardType searched and which three custom list ids go with the
 * search. The settings object is changed in place during each search. ToggleActiveStatus flips a
 * card's visibility through the service.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using VALNEVIK.Huxley.API.Entities;
	using VALNEVIK.Huxley.API.Services.Entities;
	using VALNEVIK.Huxley.UI.API.Base;
	using VALNEVIK.Huxley.UI.API.Enums;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Model.Facades.Cards;

	public class CardListController : BaseControllerRootEntity<ICardService, ICard, UICardList, UICard>
	{
		/// <summary>
		/// Starts with a fresh settings object; one set through the property is used and modified
		/// in the same way.
		/// </summary>
		private ICardAdvanceFilterSettings _cardAdvanceFilterSettings = new CardAdvanceFilterSettings();

		private CardSearchType _filterType;
		/// <summary>
		/// Stores the filter and calls ResetData; GetFilteredList reads the stored value.
		/// </summary>
		public void SetFilterType(CardSearchType filterType)
		{
			_filterType = filterType;
			ResetData();
		}

		/// <summary>
		/// Returns false for a null card or an Employee card, and true for any other card.
		/// </summary>
		public bool IsAllowedToCombineCards(UICard card)
		{
			bool isAllowedToCombineCards = false;

			if (card != null)
			{
				isAllowedToCombineCards = card.Type != CardType.Employee;
			}

			return isAllowedToCombineCards;
		}

		protected override IEnumerable<ICard> GetDataObjectList()
		{
			// Sorts on the three name fields joined without a separator, so a card with an empty
			// CompanyName, Name "Smith" and Name2 "Jo" sorts by "SmithJo".
			return GetFilteredList().OrderBy(x => x.CompanyName + x.Name + x.Name2);
		}

		public bool ShowCardByCardID
		{
			// Mirrors the SearchCustomersById user preference and is read-only.
			get { return UserPreferences.SearchCustomersById; }
		}

		public ICardAdvanceFilterSettings CardAdvanceFilterSettings
		{
			get { return _cardAdvanceFilterSettings; }
			// The setter swaps the whole object, and that object is what GetFilteredList later
			// rewrites.
			set { _cardAdvanceFilterSettings = value; }
		}

		private IEnumerable<ICard> GetFilteredList()
		{
			((IServiceCreator)Context).CreateService<ICustomListService>(false);

			// Overwritten in every switch case below before use.
			var cardType = CardType.Any;

			// A custom list id of 0 counts as no selection. All twelve ids are checked this way
			// and written back as null on the shared settings object before any search runs.
			if (_cardAdvanceFilterSettings.CustomerCustomListValue1Id == 0)
			{
				_cardAdvanceFilterSettings.CustomerCustomListValue1Id = null;
			}

			if (_cardAdvanceFilterSettings.CustomerCustomListValue2Id == 0)
			{
				_cardAdvanceFilterSettings.CustomerCustomListValue2Id = null;
			}

			if (_cardAdvanceFilterSettings.CustomerCustomListValue3Id == 0)
			{
				_cardAdvanceFilterSettings.CustomerCustomListValue3Id = null;
			}

			if (_cardAdvanceFilterSettings.SupplierCustomListValue1Id == 0)
			{
				_cardAdvanceFilterSettings.SupplierCustomListValue1Id = null;
			}

			if (_cardAdvanceFilterSettings.SupplierCustomListValue2Id == 0)
			{
				_cardAdvanceFilterSettings.SupplierCustomListValue2Id = null;
			}

			if (_cardAdvanceFilterSettings.SupplierCustomListValue3Id == 0)
			{
				_cardAdvanceFilterSettings.SupplierCustomListValue3Id = null;
			}

			if (_cardAdvanceFilterSettings.EmployeeCustomListValue1Id == 0)
			{
				_cardAdvanceFilterSettings.EmployeeCustomListValue1Id = null;
			}

			if (_cardAdvanceFilterSettings.EmployeeCustomListValue2Id == 0)
			{
				_cardAdvanceFilterSettings.EmployeeCustomListValue2Id = null;
			}

			if (_cardAdvanceFilterSettings.EmployeeCustomListValue3Id == 0)
			{
				_cardAdvanceFilterSettings.EmployeeCustomListValue3Id = null;
			}

			if (_cardAdvanceFilterSettings.PersonalCustomListValue1Id == 0)
			{
				_cardAdvanceFilterSettings.PersonalCustomListValue1Id = null;
			}

			if (_cardAdvanceFilterSettings.PersonalCustomListValue2Id == 0)
			{
				_cardAdvanceFilterSettings.PersonalCustomListValue2Id = null;
			}

			if (_cardAdvanceFilterSettings.PersonalCustomListValue3Id == 0)
			{
				_cardAdvanceFilterSettings.PersonalCustomListValue3Id = null;
			}

			// Each search type passes its own three custom list ids. OtherContact maps to
			// CardType.Personal, and any other filter value searches CardType.Any with no custom
			// list ids. Dates, identifiers and the postcode range are passed the same way in all
			// cases.
			switch (_filterType)
			{
				case CardSearchType.Customer:
					cardType = CardType.Customer;

					return ObjectService.GetCardByAdvancedSearch(cardType, _cardAdvanceFilterSettings.LastContactBefore, _cardAdvanceFilterSettings.RecontactOnOrBefore,
						_cardAdvanceFilterSettings.Identifiers, _cardAdvanceFilterSettings.PostcodeFrom,
						_cardAdvanceFilterSettings.PostcodeTo, _cardAdvanceFilterSettings.CustomerCustomListValue1Id,
						_cardAdvanceFilterSettings.CustomerCustomListValue2Id, _cardAdvanceFilterSettings.CustomerCustomListValue3Id);

				case CardSearchType.Supplier:
					cardType = CardType.Supplier;

					return ObjectService.GetCardByAdvancedSearch(cardType, _cardAdvanceFilterSettings.LastContactBefore, _cardAdvanceFilterSettings.RecontactOnOrBefore,
						_cardAdvanceFilterSettings.Identifiers, _cardAdvanceFilterSettings.PostcodeFrom,
						_cardAdvanceFilterSettings.PostcodeTo, _cardAdvanceFilterSettings.SupplierCustomListValue1Id,
						_cardAdvanceFilterSettings.SupplierCustomListValue2Id,
						_cardAdvanceFilterSettings.SupplierCustomListValue3Id);

				case CardSearchType.Employee:
					cardType = CardType.Employee;

					return ObjectService.GetCardByAdvancedSearch(cardType, _cardAdvanceFilterSettings.LastContactBefore, _cardAdvanceFilterSettings.RecontactOnOrBefore,
						_cardAdvanceFilterSettings.Identifiers, _cardAdvanceFilterSettings.PostcodeFrom,
						_cardAdvanceFilterSettings.PostcodeTo, _cardAdvanceFilterSettings.EmployeeCustomListValue1Id,
						_cardAdvanceFilterSettings.EmployeeCustomListValue2Id,
						_cardAdvanceFilterSettings.EmployeeCustomListValue3Id);

				case CardSearchType.OtherContact:
					cardType = CardType.Personal;

					return ObjectService.GetCardByAdvancedSearch(cardType, _cardAdvanceFilterSettings.LastContactBefore, _cardAdvanceFilterSettings.RecontactOnOrBefore,
						_cardAdvanceFilterSettings.Identifiers, _cardAdvanceFilterSettings.PostcodeFrom,
						_cardAdvanceFilterSettings.PostcodeTo, _cardAdvanceFilterSettings.PersonalCustomListValue1Id,
						_cardAdvanceFilterSettings.PersonalCustomListValue2Id,
						_cardAdvanceFilterSettings.PersonalCustomListValue3Id);

                default:
					cardType = CardType.Any;

					return ObjectService.GetCardByAdvancedSearch(cardType, _cardAdvanceFilterSettings.LastContactBefore, _cardAdvanceFilterSettings.RecontactOnOrBefore,
						_cardAdvanceFilterSettings.Identifiers, _cardAdvanceFilterSettings.PostcodeFrom,
						_cardAdvanceFilterSettings.PostcodeTo, null, null, null);
			}
		}

		/// <summary>
		/// Reloads the card from the service by Id instead of using the UI object, inverts
		/// IsVisible and writes it back; a null argument does nothing.
		/// </summary>
		public void ToggleActiveStatus(UICard uiCard)
		{
			if (uiCard != null)
			{
				var card = ObjectService.GetItemById(uiCard.Id);
				card.IsVisible = !card.IsVisible;
				ObjectService.UpdateItem(card);
			}
		}
	}
}
