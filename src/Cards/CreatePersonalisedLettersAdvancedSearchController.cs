/*
 * Backs the personalised letters advanced search screen by supplying its filter, the card types it
 * offers, and the caption for each custom list field. The filter comes from the first entity
 * parameter, read lazily, and its card type decides which of four custom list sets a caption is
 * read from. Each set is cached after its first read. It is taken from the context's container
 * object when that object supplies it, and otherwise from a custom list service created on first
 * use. GetCustomText needs a filter, either passed as the first parameter or set, or it fails on a
 * null reference.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.Entities.RuleContainers;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Controller;
using VALNEVIK.Huxley.UI.Controllers.Base;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.LayoutPanes;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using System;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public class CreatePersonalisedLettersAdvancedSearchController : BaseController
    {
        /// <summary>
        /// Stays null until the getter finds a filter in the parameters or the setter assigns one.
        /// </summary>
        private UICreatePersonalisedLettersFilter _searchCriteriaFilter;
        /// <summary>
        /// Each custom list cache below is null until its property first loads it.
        /// </summary>
        private IEnumerable<ICustomList> _employeeCustomList;
        private IEnumerable<ICustomList> _customerCustomList;
        private IEnumerable<ICustomList> _personalCustomList;
        private IEnumerable<ICustomList> _supplierCustomList;
        /// <summary>
        /// Created on first read of CustomLServ and then reused.
        /// </summary>
        private ICustomListService _customLServ;

        /// <summary>
        /// This is a hard cast, so a base context of any other type throws InvalidCastException.
        /// </summary>
        private CreatePersonalisedLettersAdvancedSearchContext Context
        {
            get { return (CreatePersonalisedLettersAdvancedSearchContext)base.Context; }
        }

        public UICreatePersonalisedLettersFilter SearchCriteriaFilter
        {
            get
            {
                if (_searchCriteriaFilter == null)
                {
                    // Only the first parameter is checked. If it is not a filter, the field stays
                    // null and the check repeats on every read.
                    if (EntInfo.Parameters != null && EntInfo.Parameters.Length != 0 && EntInfo.Parameters[0] is UICreatePersonalisedLettersFilter)
                    {
                        _searchCriteriaFilter = EntInfo.Parameters[0] as UICreatePersonalisedLettersFilter;
                    }
                }

                return _searchCriteriaFilter;
            }
            set
            {
                _searchCriteriaFilter = value;
            }
        }

        /// <summary>
        /// Walks every CardSearchType value in declared order, skips CstEmployee, CstPersonal and
        /// TaxAgency, and pairs each remaining value with its text localised for ProductProfile.
        /// </summary>
        public List<KeyValuePair<CardSearchType, string>> GetCardSearchTypesList()
        {
            var retVal = new List<KeyValuePair<CardSearchType, string>>();
            foreach (var type in Enum.GetValues(typeof(CardSearchType)))
            {
                if ((CardSearchType) type != CardSearchType.CstEmployee && (CardSearchType) type != CardSearchType.CstPersonal && (CardSearchType) type != CardSearchType.TaxAgency)
                { 
                    retVal.Add(new KeyValuePair<CardSearchType, string>((CardSearchType) type,
                        ((CardSearchType) type).GetLocalisedText(ProductProfile)));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Prefers the container's employee lists and falls back to the service when the container
        /// or its list is null. If the service also returns null, nothing is cached and the lookup
        /// runs again on the next read.
        /// </summary>
        private IEnumerable<ICustomList> EmployeeCustomList
        {
            get
            {
                if (_employeeCustomList != null)
                    return _employeeCustomList;

                var container = Context.GetContainerObject();
                if (container != null && container.EmployeeCustomLists != null)
                {
                    _employeeCustomList = container.EmployeeCustomLists;
                }
                else
                {
                    _employeeCustomList = CustomLServ.GetCustomListByType(CustomListType.CstEmployee);
                }
                return _employeeCustomList;
            }
        }

        /// <summary>
        /// Follows the same container-then-service pattern as EmployeeCustomList, using
        /// CustomListType.Customer.
        /// </summary>
        private IEnumerable<ICustomList> CustomerCustomList
        {
            get
            {
                if (_customerCustomList != null)
                    return _customerCustomList;

                var container = Context.GetContainerObject();
                if (container != null && container.CustomerCustomLists != null)
                {
                    _customerCustomList = container.CustomerCustomLists;
                }
                else
                {
                    _customerCustomList = CustomLServ.GetCustomListByType(CustomListType.Customer);
                }
                return _customerCustomList;
            }
        }

        /// <summary>
        /// Follows the same pattern, using CustomListType.CstPersonal.
        /// </summary>
        private IEnumerable<ICustomList> PersonalCustomList
        {
            get
            {
                if (_personalCustomList != null)
                    return _personalCustomList;

                var container = Context.GetContainerObject();
                if (container != null && container.PersonalCustomLists != null)
                {
                    _personalCustomList = container.PersonalCustomLists;
                }
                else
                {
                    _personalCustomList = CustomLServ.GetCustomListByType(CustomListType.CstPersonal);
                }
                return _personalCustomList;
            }
        }

        /// <summary>
        /// Follows the same pattern, using CustomListType.Supplier.
        /// </summary>
        private IEnumerable<ICustomList> SupplierCustomList
        {
            get
            {
                if (_supplierCustomList != null)
                    return _supplierCustomList;

                var container = Context.GetContainerObject();
                if (container != null && container.SupplierCustomLists != null)
                {
                    _supplierCustomList = container.SupplierCustomLists;
                }
                else
                {
                    _supplierCustomList = CustomLServ.GetCustomListByType(CustomListType.Supplier);
                }
                return _supplierCustomList;
            }
        }

        /// <summary>
        /// The index is 1-based, while ListIndex is 0-based. For example, index 2 matches the list
        /// with ListIndex 1 and returns its Name followed by ":". First throws
        /// InvalidOperationException when no list matches.
        /// </summary>
        public string GetCustomText(int index)
        {
            string text;
            switch (SearchCriteriaFilter.CardType)
            {
                case CardSearchType.Customers:
                    text = CustomerCustomList.First(c => c.ListIndex == (index - 1)).Name;
                    break;
                case CardSearchType.Employees:
                    text = EmployeeCustomList.First(c => c.ListIndex == (index - 1)).Name;
                    break;
                case CardSearchType.Personal:
                    text = PersonalCustomList.First(c => c.ListIndex == (index - 1)).Name;
                    break;
                case CardSearchType.Suppliers:
                    text = SupplierCustomList.First(c => c.ListIndex == (index - 1)).Name;
                    break;
                // Any card type without its own case takes its captions from the customer lists.
                default:
                    text = CustomerCustomList.First(c => c.ListIndex == (index - 1)).Name;
                    break;
            }

            return text + ":";
        }

        /// <summary>
        /// Built once from Context with the argument false. There is no setter, so it cannot be
        /// replaced from outside.
        /// </summary>
        public ICustomListService CustomLServ
        {
            get
            {
                if (_customLServ == null)
                {
                    _customLServ = Context.CreateService<ICustomListService>(false);
                }
                return _customLServ;
            }
            
        }
    }
}
