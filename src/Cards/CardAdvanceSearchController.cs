/*
 * Backs an advanced card search form by keeping one filter-settings object that every simple
 * property reads and writes. At initialization it creates the custom list value service and, when
 * parameters were passed, copies five plain filter fields from the first parameter into that
 * object. There are twelve custom-list value properties, three slots for each of four card kinds.
 * Each one loads a UI model from its stored id on first read, then returns the cached object, and
 * each setter writes the id back into the settings. CustomList1 to CustomList3 build slot labels
 * from the current search type. The two identifier methods share tagList, turning a string of
 * letters into system tag ids and back into a sorted string of tag names.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CustomLists;
using VALNEVIK.Huxley.UI.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    /// <summary>
    /// Each custom-list slot has a private cache field and a nullable id in the settings object,
    /// and the property setter keeps the two in step.
    /// </summary>
    public class CardAdvanceSearchController : Base.BaseController
    {
        /// <summary>
        /// Created in OnAfterInitializedController. The custom-list value getters call it, so
        /// reading one before initialization would find this field null.
        /// </summary>
        private ICustomListValueService _customListService;

        /// <summary>
        /// Filled on first read from CustomerCustomListValue1Id, or directly through the property
        /// setter. Once set, it is returned without consulting the id again.
        /// </summary>
        private UICustomListValue _customerCustomListValue1;
        private UICustomListValue _customerCustomListValue2;
        private UICustomListValue _customerCustomListValue3;

        private UICustomListValue _supplierCustomListValue1;
        private UICustomListValue _supplierCustomListValue2;
        private UICustomListValue _supplierCustomListValue3;

        private UICustomListValue _employeeCustomListValue1;
        private UICustomListValue _employeeCustomListValue2;
        private UICustomListValue _employeeCustomListValue3;

        private UICustomListValue _personalCustomListValue1;
        private UICustomListValue _personalCustomListValue2;
        private UICustomListValue _personalCustomListValue3;


        /// <summary>
        /// Runs the service setup and parameter copy after the base controller has finished
        /// initializing.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            _customListService = Context.CreateService<ICustomListValueService>(false);
            // handle parameters passed in where necessary
            if (EntInfo.Parameters != null)
            {
                // Only the first element of the parameter array is used. If it is not an
                // ICardAdvanceFilterSettings, the cast throws InvalidCastException. A null element
                // passes the cast and is caught by the check below.
                var parameters = (ICardAdvanceFilterSettings)((object[])EntInfo.Parameters)[0];
                if (parameters != null)
                {
                    // Only these five fields are copied, through the pass-through properties. The
                    // custom-list ids and CardSearchBy keep the values of the default settings
                    // object.
                    Identifiers = parameters.Identifiers;
                    LastContactBefore = parameters.LastContactBefore;
                    PostcodeFrom = parameters.PostcodeFrom;
                    PostcodeTo = parameters.PostcodeTo;
                    RecontactOnOrBefore = parameters.RecontactOnOrBefore;
                }
            }
        }

        /// <summary>
        /// The initializer gives the controller a settings object from construction, so the setters
        /// used during initialization always have a target.
        /// </summary>
        private ICardAdvanceFilterSettings _cardAdvanceFilterSettings = new CardAdvanceFilterSettings();
        /// <summary>
        /// Holds tag ids in the order they were added. SetIdentiferStringForCard only adds an id
        /// that is not already present. The Identifiers property neither reads nor writes this
        /// list.
        /// </summary>
        IList<int> tagList = new List<int>();
        /// <summary>
        /// Pairs each search type with localised text for the current ProductProfile. The list
        /// follows Enum.GetValues order, which is ascending underlying value, and leaves out
        /// CardId, InvoiceNumber and EmployeePayrollId.
        /// </summary>
        public List<KeyValuePair<CardSearchType, string>> GetCardSearchTypesList()
        {
            var cardSearchTypes = new List<KeyValuePair<CardSearchType, string>>();
            var vals = Enum.GetValues(typeof(CardSearchType));

            foreach (CardSearchType val in vals)
            {
                // For example, if the enum held Customer, CardId and Supplier, only Customer and
                // Supplier would be added.
                if (!(val == CardSearchType.CardId || val == CardSearchType.InvoiceNumber || val == CardSearchType.EmployeePayrollId))
                {
                    cardSearchTypes.Add(new KeyValuePair<CardSearchType, string>(val, val.GetLocalisedText(ProductProfile)));
                }
            }
            return cardSearchTypes;
        }
        #region Customer       
        /// <summary>
        /// The getter loads lazily and the setter mirrors the selection into
        /// CustomerCustomListValue1Id. The other eleven slot properties follow the same pattern.
        /// </summary>
        public UICustomListValue CustomerCustomListValue1
        {
            get
            {
                if (_customerCustomListValue1 == null)
                {
                    // Zero and null both mean no selection. For a null id, the first test (null !=
                    // 0) is true and the second test rejects it. Only a non-zero value reaches the
                    // int cast, so the cast cannot fail.
                    if (CardAdvanceFilterSettings.CustomerCustomListValue1Id != 0 && CardAdvanceFilterSettings.CustomerCustomListValue1Id != null)
                    {
                        // Assigns through the property rather than the field, so the setter writes
                        // the same id back into the settings. SetupUIModel then receives the
                        // object that is now cached.
                        CustomerCustomListValue1 = new UICustomListValue(_customListService.GetItemById((int)CardAdvanceFilterSettings.CustomerCustomListValue1Id));
                        SetupUIModel(CustomerCustomListValue1);
                    }
                }

                // Stays null while no id is stored. Each such read checks the id again, so an id
                // set later is picked up on the next read.
                return _customerCustomListValue1;
            }
            set
            {
                _customerCustomListValue1 = value;

                // Clearing the slot with null resets the stored id to null, not to 0. Both count
                // as empty in the getter.
                if (value != null)
                    _cardAdvanceFilterSettings.CustomerCustomListValue1Id = value.Id;
                else
                    _cardAdvanceFilterSettings.CustomerCustomListValue1Id = null;
            }
        }

        /// <summary>
        /// Second customer slot, backed by CustomerCustomListValue2Id. CustomList2 gives its label
        /// when the search is by customer.
        /// </summary>
        public UICustomListValue CustomerCustomListValue2
        {
            get
            {
                if (_customerCustomListValue2 == null)
                {
                    if (CardAdvanceFilterSettings.CustomerCustomListValue2Id != 0 && CardAdvanceFilterSettings.CustomerCustomListValue2Id != null)
                    {
                        CustomerCustomListValue2 = new UICustomListValue(_customListService.GetItemById((int)CardAdvanceFilterSettings.CustomerCustomListValue2Id));
                        SetupUIModel(CustomerCustomListValue2);
                    }
                }

                return _customerCustomListValue2;
            }
            set
            {
                _customerCustomListValue2 = value;

                if (value != null)
                    _cardAdvanceFilterSettings.CustomerCustomListValue2Id = value.Id;
                else
                    _cardAdvanceFilterSettings.CustomerCustomListValue2Id = null;
            }
        }

        /// <summary>
        /// Third customer slot, backed by CustomerCustomListValue3Id.
        /// </summary>
        public UICustomListValue CustomerCustomListValue3
        {
            get
            {
                if (_customerCustomListValue3 == null)
                {
                    if (CardAdvanceFilterSettings.CustomerCustomListValue3Id != 0 && CardAdvanceFilterSettings.CustomerCustomListValue3Id != null)
                    {
                        CustomerCustomListValue3 = new UICustomListValue(_customListService.GetItemById((int)CardAdvanceFilterSettings.CustomerCustomListValue3Id));
                        SetupUIModel(CustomerCustomListValue3);
                    }
                }

                return _customerCustomListValue3;
            }
            set
            {
                _customerCustomListValue3 = value;

                if (value != null)
                    _cardAdvanceFilterSettings.CustomerCustomListValue3Id = value.Id;
                else
                    _cardAdvanceFilterSettings.CustomerCustomListValue3Id = null;
            }
        }
        #endregion       

        #region Supplier
        /// <summary>
        /// Supplier slots work like the customer ones, each tied to its own
        /// SupplierCustomListValueNId in the settings.
        /// </summary>
        public UICustomListValue SupplierCustomListValue1
        {
            get
            {
                if (_supplierCustomListValue1 == null)
                {
                    if (CardAdvanceFilterSettings.SupplierCustomListValue1Id != 0 && CardAdvanceFilterSettings.SupplierCustomListValue1Id != null)
                    {
                        // Loads the item from the custom list value service and caches it through
                        // the setter, as in the customer slots.
                        SupplierCustomListValue1 = new UICustomListValue(_customListService.GetItemById((int)CardAdvanceFilterSettings.SupplierCustomListValue1Id));
                        SetupUIModel(SupplierCustomListValue1);
                    }
                }

                return _supplierCustomListValue1;
            }
            set
            {
                _supplierCustomListValue1 = value;

                if (value != null)
                    _cardAdvanceFilterSettings.SupplierCustomListValue1Id = value.Id;
                else
                    _cardAdvanceFilterSettings.SupplierCustomListValue1Id = null;
            }
        }

        public UICustomListValue SupplierCustomListValue2
        {
            get
            {
                if (_supplierCustomListValue2 == null)
                {
                    if (CardAdvanceFilterSettings.SupplierCustomListValue2Id != 0 && CardAdvanceFilterSettings.SupplierCustomListValue2Id != null)
                    {
                        SupplierCustomListValue2 = new UICustomListValue(_customListService.GetItemById((int)CardAdvanceFilterSettings.SupplierCustomListValue2Id));
                        SetupUIModel(SupplierCustomListValue2);
                    }
                }

                return _supplierCustomListValue2;
            }
            set
            {
                _supplierCustomListValue2 = value;

                if (value != null)
                    _cardAdvanceFilterSettings.SupplierCustomListValue2Id = value.Id;
                else
                    _cardAdvanceFilterSettings.SupplierCustomListValue2Id = null;
            }
        }

        /// <summary>
        /// Third supplier slot. Its label comes from CustomList3 when CardSearchBy is Supplier.
        /// </summary>
        public UICustomListValue SupplierCustomListValue3
        {
            get
            {
                if (_supplierCustomListValue3 == null)
                {
                    if (CardAdvanceFilterSettings.SupplierCustomListValue3Id != 0 && CardAdvanceFilterSettings.SupplierCustomListValue3Id != null)
                    {
                        SupplierCustomListValue3 = new UICustomListValue(_customListService.GetItemById((int)CardAdvanceFilterSettings.SupplierCustomListValue3Id));
                        SetupUIModel(SupplierCustomListValue3);
                    }
                }

                return _supplierCustomListValue3;
            }
            set
            {
                _supplierCustomListValue3 = value;

                if (value != null)
                    _cardAdvanceFilterSettings.SupplierCustomListValue3Id = value.Id;
                else
                    _cardAdvanceFilterSettings.SupplierCustomListValue3Id = null;
            }
        }
        #endregion

        #region Employee
        /// <summary>
        /// Employee slots follow the same lazy-load and write-back rules, keyed on
        /// EmployeeCustomListValueNId.
        /// </summary>
        public UICustomListValue EmployeeCustomListValue1
        {
            get
            {
                if (_employeeCustomListValue1 == null)
                {
                    if (CardAdvanceFilterSettings.EmployeeCustomListValue1Id != 0 && CardAdvanceFilterSettings.EmployeeCustomListValue1Id != null)
                    {
                        EmployeeCustomListValue1 = new UICustomListValue(_customListService.GetItemById((int)CardAdvanceFilterSettings.EmployeeCustomListValue1Id));
                        SetupUIModel(EmployeeCustomListValue1);
                    }
                }

                return _employeeCustomListValue1;
            }
            set
            {
                _employeeCustomListValue1 = value;

                if (value != null)
                    _cardAdvanceFilterSettings.EmployeeCustomListValue1Id = value.Id;
                else
                    _cardAdvanceFilterSettings.EmployeeCustomListValue1Id = null;
            }
        }

        public UICustomListValue EmployeeCustomListValue2
        {
            get
            {
                if (_employeeCustomListValue2 == null)
                {
                    if (CardAdvanceFilterSettings.EmployeeCustomListValue2Id != 0 && CardAdvanceFilterSettings.EmployeeCustomListValue2Id != null)
                    {
                        EmployeeCustomListValue2 = new UICustomListValue(_customListService.GetItemById((int)CardAdvanceFilterSettings.EmployeeCustomListValue2Id));
                        SetupUIModel(EmployeeCustomListValue2);
                    }
                }

                return _employeeCustomListValue2;
            }
            set
            {
                _employeeCustomListValue2 = value;

                if (value != null)
                    _cardAdvanceFilterSettings.EmployeeCustomListValue2Id = value.Id;
                else
                    _cardAdvanceFilterSettings.EmployeeCustomListValue2Id = null;
            }
        }

        /// <summary>
        /// Third employee slot, backed by EmployeeCustomListValue3Id.
        /// </summary>
        public UICustomListValue EmployeeCustomListValue3
        {
            get
            {
                if (_employeeCustomListValue3 == null)
                {
                    if (CardAdvanceFilterSettings.EmployeeCustomListValue3Id != 0 && CardAdvanceFilterSettings.EmployeeCustomListValue3Id != null)
                    {
                        EmployeeCustomListValue3 = new UICustomListValue(_customListService.GetItemById((int)CardAdvanceFilterSettings.EmployeeCustomListValue3Id));
                        SetupUIModel(EmployeeCustomListValue3);
                    }
                }

                return _employeeCustomListValue3;
            }
            set
            {
                _employeeCustomListValue3 = value;

                if (value != null)
                    _cardAdvanceFilterSettings.EmployeeCustomListValue3Id = value.Id;
                else
                    _cardAdvanceFilterSettings.EmployeeCustomListValue3Id = null;
            }
        }
        #endregion

        #region Personal
        /// <summary>
        /// Personal slots follow the same pattern, keyed on PersonalCustomListValueNId.
        /// </summary>
        public UICustomListValue PersonalCustomListValue1
        {
            get
            {
                if (_personalCustomListValue1 == null)
                {
                    if (CardAdvanceFilterSettings.PersonalCustomListValue1Id != 0 && CardAdvanceFilterSettings.PersonalCustomListValue1Id != null)
                    {
                        PersonalCustomListValue1 = new UICustomListValue(_customListService.GetItemById((int)CardAdvanceFilterSettings.PersonalCustomListValue1Id));
                        SetupUIModel(PersonalCustomListValue1);
                    }
                }

                return _personalCustomListValue1;
            }
            set
            {
                _personalCustomListValue1 = value;

                if (value != null)
                    _cardAdvanceFilterSettings.PersonalCustomListValue1Id = value.Id;
                else
                    _cardAdvanceFilterSettings.PersonalCustomListValue1Id = null;
            }
        }

        public UICustomListValue PersonalCustomListValue2
        {
            get
            {
                if (_personalCustomListValue2 == null)
                {
                    if (CardAdvanceFilterSettings.PersonalCustomListValue2Id != 0 && CardAdvanceFilterSettings.PersonalCustomListValue2Id != null)
                    {
                        PersonalCustomListValue2 = new UICustomListValue(_customListService.GetItemById((int)CardAdvanceFilterSettings.PersonalCustomListValue2Id));
                        SetupUIModel(PersonalCustomListValue2);
                    }
                }

                return _personalCustomListValue2;
            }
            set
            {
                _personalCustomListValue2 = value;

                if (value != null)
                    _cardAdvanceFilterSettings.PersonalCustomListValue2Id = value.Id;
                else
                    _cardAdvanceFilterSettings.PersonalCustomListValue2Id = null;
            }
        }

        /// <summary>
        /// Third personal slot, backed by PersonalCustomListValue3Id.
        /// </summary>
        public UICustomListValue PersonalCustomListValue3
        {
            get
            {
                if (_personalCustomListValue3 == null)
                {
                    if (CardAdvanceFilterSettings.PersonalCustomListValue3Id != 0 && CardAdvanceFilterSettings.PersonalCustomListValue3Id != null)
                    {
                        PersonalCustomListValue3 = new UICustomListValue(_customListService.GetItemById((int)CardAdvanceFilterSettings.PersonalCustomListValue3Id));
                        SetupUIModel(PersonalCustomListValue3);
                    }
                }

                return _personalCustomListValue3;
            }
            set
            {
                _personalCustomListValue3 = value;

                if (value != null)
                    _cardAdvanceFilterSettings.PersonalCustomListValue3Id = value.Id;
                else
                    _cardAdvanceFilterSettings.PersonalCustomListValue3Id = null;
            }
        }
        #endregion
        /// <summary>
        /// The postcode, identifier and date properties below store nothing of their own. They read
        /// and write the current settings object with no checks, so they always show whichever
        /// object CardAdvanceFilterSettings holds.
        /// </summary>
        public string PostcodeFrom
        {
            get { return _cardAdvanceFilterSettings.PostcodeFrom; }
            set { _cardAdvanceFilterSettings.PostcodeFrom = value; }
        }

        public string PostcodeTo
        {
            get { return _cardAdvanceFilterSettings.PostcodeTo; }
            set { _cardAdvanceFilterSettings.PostcodeTo = value; }
        }

        /// <summary>
        /// Holds the raw identifier text of the filter. It is separate from tagList, which only the
        /// two identifier methods use.
        /// </summary>
        public string Identifiers
        {
            get { return _cardAdvanceFilterSettings.Identifiers; }
            set { _cardAdvanceFilterSettings.Identifiers = value; }
        }
        public DateTime? RecontactOnOrBefore
        {
            get { return _cardAdvanceFilterSettings.RecontactOnOrBefore; }
            set { _cardAdvanceFilterSettings.RecontactOnOrBefore = value; }
        }

        public DateTime? LastContactBefore
        {
            get { return _cardAdvanceFilterSettings.LastContactBefore; }
            set { _cardAdvanceFilterSettings.LastContactBefore = value; }
        }

        /// <summary>
        /// Assigning a new object redirects every pass-through property at once. A custom-list slot
        /// that is already cached keeps its object, because the getter reads the id only while the
        /// cache field is null.
        /// </summary>
        public ICardAdvanceFilterSettings CardAdvanceFilterSettings
        {
            get { return _cardAdvanceFilterSettings; }
            set { _cardAdvanceFilterSettings = value; }
        }

        private ICustomListService _customLServ;

        /// <summary>
        /// Creates the custom list service on first use and then reuses it for every label lookup
        /// by this controller.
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

        /// <summary>
        /// Label for slot 1 under the current CardSearchBy. Each search type maps to its own custom
        /// list type at index 0. Any other type, such as an excluded or unlisted value, falls back
        /// to the customer list.
        /// </summary>
        public string CustomList1
        {
            get
            {
                string result;

                switch (_cardAdvanceFilterSettings.CardSearchBy)
                {
                    case CardSearchType.Customer:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.CustomerCustomList, 0).Name;
                        break;
                    case CardSearchType.Employee:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.EmployeeCustomList, 0).Name;
                        break;
                    case CardSearchType.Personal:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.PersonalCustomList, 0).Name;
                        break;
                    case CardSearchType.Supplier:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.SupplierCustomList, 0).Name;
                        break;
                    default:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.CustomerCustomList, 0).Name;
                        break;
                }

                // The colon is appended for display. A list named Region gives "Region:", and a
                // null name gives just ":".
                return result + ":";
            }
        }

        /// <summary>
        /// Same mapping as CustomList1 but at index 1, matching the second slot of each card kind.
        /// </summary>
        public string CustomList2
        {
            get
            {
                string result;

                switch (_cardAdvanceFilterSettings.CardSearchBy)
                {
                    case CardSearchType.Customer:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.CustomerCustomList, 1).Name;
                        break;
                    case CardSearchType.Employee:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.EmployeeCustomList, 1).Name;
                        break;
                    case CardSearchType.Personal:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.PersonalCustomList, 1).Name;
                        break;
                    case CardSearchType.Supplier:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.SupplierCustomList, 1).Name;
                        break;
                    default:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.CustomerCustomList, 1).Name;
                        break;
                }

                return result + ":";
            }
        }

        /// <summary>
        /// Same mapping at index 2, matching the third slot. Index 0 is slot 1, so the index is
        /// always one less than the slot number.
        /// </summary>
        public string CustomList3
        {
            get
            {
                string result;

                switch (_cardAdvanceFilterSettings.CardSearchBy)
                {
                    case CardSearchType.Customer:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.CustomerCustomList, 2).Name;
                        break;
                    case CardSearchType.Employee:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.EmployeeCustomList, 2).Name;
                        break;
                    case CardSearchType.Personal:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.PersonalCustomList, 2).Name;
                        break;
                    case CardSearchType.Supplier:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.SupplierCustomList, 2).Name;
                        break;
                    default:
                        result = CustomLServ.GetCustomListByTypeIndex(CustomListType.CustomerCustomList, 2).Name;
                        break;
                }

                return result + ":";
            }
        }

        /// <summary>
        /// Looks up the name of each id in tagList with a new tag service, sorts the names with the
        /// default string comparer and joins them without a separator. For example, ids for tags
        /// named "B" and "A" give "AB". An empty tagList gives "".
        /// </summary>
        public string GetIdentifierStringByCard()
        {
            var tagNameList = new List<string>();
            var tagService = Context.CreateService<ITagService>(false);
            foreach (var tag in tagList)
            {
                string tagName = tagService.GetItemById(tag).Name;
                tagNameList.Add(tagName);
            }

            var stringResult = "";
            // Sorting makes the result independent of the order in which the ids were added to
            // tagList.
            foreach (var tagName2 in tagNameList.OrderBy(a => a))
            {
                stringResult += tagName2;
            }
            return stringResult;
        }

        /// <summary>
        /// Rebuilds tagList from the given characters and returns the normalised string from
        /// GetIdentifierStringByCard. An empty argument simply clears the list and returns "". A
        /// null argument is not equal to "", so it reaches ToCharArray, which throws
        /// NullReferenceException.
        /// </summary>
        public string SetIdentiferStringForCard(string IdentifierString)
        {
            var tagService = Context.CreateService<ITagService>(false);
            if (IdentifierString == "")
            {
                tagList.Clear();
            }
            else
            {
                // The list is cleared on both branches, so each call replaces the previous
                // selection rather than adding to it.
                tagList.Clear();
                // GetAllItems runs once here. The Where filter is deferred, so it is evaluated
                // again over that same result for each character, keeping only system tags.
                var allSystemItems = tagService.GetAllItems().Where(a => (a.IsSystem));
                foreach (var itemChank in IdentifierString.ToCharArray())
                {
                    // Each character is upper-cased as a one-character string and must equal a
                    // system tag name exactly. Longer tag names can never match.
                    var itemChar = itemChank.ToString().ToUpper();
                    var item = allSystemItems.FirstOrDefault(a => a.Name == itemChar);
                    // Characters with no matching tag are skipped, and repeats are added only
                    // once. With system tags "A" and "B", the input "aBax" yields the ids for A
                    // and B and returns "AB".
                    if (item != null && !tagList.Contains(item.Id))
                    {
                        tagList.Add(item.Id);
                    }
                }
            }
            // Returns the string rebuilt from the stored ids, not the argument, so the caller gets
            // the letters that were accepted, de-duplicated and sorted.
            string strResult = GetIdentifierStringByCard();
            return strResult;
        }
    }
}
