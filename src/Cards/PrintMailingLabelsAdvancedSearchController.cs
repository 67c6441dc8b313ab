/*
 * Backs the advanced search for printing mailing labels. It holds the search filter, offers the
 * card search types a user can pick, and builds field captions from custom lists. The captions
 * depend on the filter's card type. The custom list service is created on first use and reused for
 * the life of the controller.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources.LocalisedText;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public class PrintMailingLabelsAdvancedSearchController : BaseController
    {
        private UIPrintMailingLabelsFilter _searchCriteriaFilter;
        private ICustomListService _customLServ;

        public UIPrintMailingLabelsFilter SearchCriteriaFilter
        {
            get
            {
                return _searchCriteriaFilter;
            }
            set
            {
                // Assigning the same reference again has no effect.
                if (_searchCriteriaFilter != value)
                {
                    _searchCriteriaFilter = value;
                }
            }
        }

        public List<KeyValuePair<CardSearchType, string>> GetCardSearchTypesList()
        {
            var returnValue = new List<KeyValuePair<CardSearchType, string>>();

            // Goes through the values in Enum.GetValues order; NoSearch, Number and Email are
            // skipped. Each remaining type is paired with its localised text for the current
            // product profile.
            foreach (CardSearchType cardSearchType in Enum.GetValues(typeof(CardSearchType)))
            {
                switch (cardSearchType)
                {
                    case CardSearchType.NoSearch:
                    case CardSearchType.Number:
                    case CardSearchType.Email:
                        continue;

                    default:
                        returnValue.Add(new KeyValuePair<CardSearchType, string>(cardSearchType,
                                        cardSearchType.GetLocalisedText(ProductProfile)));
                        break;
                }
            }

            return returnValue;
        }

        public string GetCustomText(int index)
        {
            string result;

            // The filter is read through a direct cast, so it must be a
            // UICreatePersonalisedLettersFilter or InvalidCastException is thrown. Location and
            // any type not listed read the Custom1 list.
            switch (((UICreatePersonalisedLettersFilter)SearchCriteriaFilter).CardType)
            {
                case CardSearchType.Location:
                    // The index is 1-based: GetCustomText(1) reads entry 0 of the chosen list.
                    result = this.CustomLServ.GetCustomListByTypeIndex(CustomListType.Custom1, (index - 1)).Name;
                    break;

                case CardSearchType.Job:
                    result = this.CustomLServ.GetCustomListByTypeIndex(CustomListType.Job, (index - 1)).Name;
                    break;

                case CardSearchType.Project:
                    result = this.CustomLServ.GetCustomListByTypeIndex(CustomListType.Project, (index - 1)).Name;
                    break;

                case CardSearchType.Salesperson:
                    result = this.CustomLServ.GetCustomListByTypeIndex(CustomListType.Salesperson, (index - 1)).Name;
                    break;

                default:
                    result = this.CustomLServ.GetCustomListByTypeIndex(CustomListType.Custom1, (index - 1)).Name;
                    break;
            }

            // Appends a colon to the list name, for example "Region" becomes "Region:".
            return result += ":";
        }

        public ICustomListService CustomLServ
        {
            get
            {
                if (_customLServ == null)
                {
                    // Created once with CreateService(false) and cached in the field, so later
                    // reads reuse the same service.
                    _customLServ = this.Context.CreateService<ICustomListService>(false);
                }

                return this._customLServ;
            }
        }
    }
}
