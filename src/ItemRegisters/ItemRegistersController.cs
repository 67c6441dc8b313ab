/*
 * Wraps per-item monthly register records for display and builds year-long lists of them, one
 * entry per month of a financial year. Records handed in through InjectItemRegisters are cached in
 * a dictionary keyed by item id, year and month. ConstructItemRegisters reuses those and fetches
 * any other month from the service. The year-list properties build their list on first read from
 * whatever year SetHistoryYear last stored, so SetHistoryYear and InventoryItem should be set
 * before they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.ItemRegisters;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;

namespace VALNEVIK.Huxley.UI.Controllers.ItemRegisters
{

    public class ItemRegistersController
        : BaseControllerBusinessObject
            <IIntItemRegisterService,
                IItemRegister,
                UIItemRegister>
    {
        /// <summary>
        /// Only InjectItemRegisters adds to this cache; registers fetched during
        /// ConstructItemRegisters are wrapped but not stored here.
        /// </summary>
        private Dictionary<ItemRegisterKey, UIItemRegister> _itemRegisters =
            new Dictionary<ItemRegisterKey, UIItemRegister>();
        /// <summary>
        /// Fiscal year used by every year-list property when it builds its list; it stays zero
        /// until SetHistoryYear is called.
        /// </summary>
        private int _year;

        private IEnumerable<UIItemRegister> _itemRegisterCurrentYear;
        private IEnumerable<UIItemRegister> _itemRegisterFutureYear;
        private IEnumerable<UIItemRegister> _itemRegisterPrevYear1;
        private IEnumerable<UIItemRegister> _itemRegisterPrevYear2;
        private IEnumerable<UIItemRegister> _itemRegisterPrevYear3;
        private IEnumerable<UIItemRegister> _itemRegisterPrevYear4;
        private IEnumerable<UIItemRegister> _itemRegisterPrevYear5;

        public IEnumerable<UIItemRegister> ItemRegisterCurrentYear
        {
            get
            {
                // The list is built once and kept, so a later SetHistoryYear call does not rebuild
                // an already cached list, here or in any of the other year properties.
                if(_itemRegisterCurrentYear == null)
                {
                    _itemRegisterCurrentYear = ConstructItemRegisters(_year);                    
                }
                return _itemRegisterCurrentYear;
            }            
        }

        public IEnumerable<UIItemRegister> ItemRegisterFutureYear
        {
            get
            {
                if (_itemRegisterFutureYear == null)
                {
                    _itemRegisterFutureYear = ConstructItemRegisters(_year);
                }
                return _itemRegisterFutureYear;

            }           
        }

        public IEnumerable<UIItemRegister> ItemRegisterPrevYear1
        {
            get
            {
                if (_itemRegisterPrevYear1 == null)
                {
                    _itemRegisterPrevYear1 = ConstructItemRegisters(_year);
                }
                return _itemRegisterPrevYear1;
            }            
        }

        public IEnumerable<UIItemRegister> ItemRegisterPrevYear2
        {
            get
            {
                if (_itemRegisterPrevYear2 == null)
                {
                    _itemRegisterPrevYear2 = ConstructItemRegisters(_year);
                }
                return _itemRegisterPrevYear2;
            }           
        }

        public IEnumerable<UIItemRegister> ItemRegisterPrevYear3
        {
            get
            {
                if (_itemRegisterPrevYear3 == null)
                {
                    _itemRegisterPrevYear3 = ConstructItemRegisters(_year);
                }
                return _itemRegisterPrevYear3;
            }
           
        }

        public IEnumerable<UIItemRegister> ItemRegisterPrevYear4
        {
            get
            {
                if (_itemRegisterPrevYear4 == null)
                {
                    _itemRegisterPrevYear4 = ConstructItemRegisters(_year);
                }
                return _itemRegisterPrevYear4;
            }
        }

        public IEnumerable<UIItemRegister> ItemRegisterPrevYear5
        {
            get
            {
                if (_itemRegisterPrevYear5 == null)
                {
                    _itemRegisterPrevYear5 = ConstructItemRegisters(_year);
                }
                return _itemRegisterPrevYear5;
            }
        }


        public List<UIItemRegister> ItemRegisters
        {
            get
            {
                if (_itemRegisters == null)
                {
                    _itemRegisters = new Dictionary<ItemRegisterKey, UIItemRegister>();
                }                

                // Returns a new list of the cached values, so callers adding to or removing from
                // it do not change the cache.
                return _itemRegisters.Select(d => d.Value).ToList();
            }
        }


        public void InjectItemRegisters(
            IEnumerable<IItemRegister> registers)
        {
            if (registers != null)
            {
                foreach (IItemRegister register in registers)
                {
                    UIItemRegister uiRegister = new UIItemRegister(register);
                    uiRegister.InventoryItem = InventoryItem;
                    // Dictionary.Add throws ArgumentException if the same item, year and month is
                    // injected twice. InventoryItem is copied as it is at this moment, so it
                    // should be set before injecting.
                    _itemRegisters.Add(new ItemRegisterKey(register.ItemId, register.Year,register.Month), uiRegister);
                }
            }
        }


        public bool IsAnyNonNullPurchaseHistoryValues
        {
            get
            {
                // Only injected registers are checked, and a zero or negative value does not count
                // as history.
                return ItemRegisters.Any(a => (a.PurchaseUnits > 0 ||  a.PurchaseAmount > 0));
            }
        }
        public bool IsAnyNonNullSoldHistoryValues
        {
            get
            {
                // True when any injected register has positive sold units, sold amount or cost of
                // sales.
                return ItemRegisters.Any(a => (a.SoldUnits > 0 || a.SoldAmount > 0 || a.CostOfSales > 0));                
            }
        }
        public UIItem InventoryItem { get; set; }



        public void SetHistoryYear(int year)
        {
            _year = year;
        }

        private IEnumerable<UIItemRegister> ConstructItemRegisters(int year)
        {
            List<UIItemRegister> registerYears = new List<UIItemRegister>();
            int currentfinancialYear = Context.AccountingProperties.CurrentFiscalYear;

            // Each branch yields year minus the current fiscal year; for example, a year two below
            // the current one gives -2, which moves the range back two years.
            int yearDifference = year < currentfinancialYear ? year - currentfinancialYear :
                                 year == currentfinancialYear ? 0 : year - currentfinancialYear;

            DateTime startDate = Context.AccountingProperties.StartOfFinancialYear.AddYears(yearDifference);
            // The range ends the day before the same date a year later, so it covers exactly one
            // financial year.
            DateTime endDate = startDate.AddYears(1).AddDays(-1);

            // Steps one month at a time until past endDate; a start on the first of a month yields
            // twelve keys, one per month.
            for (DateTime i = startDate;
                i.CompareTo(startDate) >= 0 && i.CompareTo(endDate) <= 0;                                
                i = i.AddMonths(1))
            {
                // get the database id
                int itemId = EntInfo.Mode == API.Base.EditMode.Edit ? (int)EntInfo.Id : 0;
                // Outside edit mode the id is 0, so keys only match registers that were injected
                // under item id 0.
                ItemRegisterKey itemRegisterKey = new ItemRegisterKey(itemId, i.Year, i.Month);

                if (_itemRegisters.ContainsKey(itemRegisterKey))
                {
                    registerYears.Add(_itemRegisters[itemRegisterKey]);
                }
                else
                {
                    // Actual IOSI object from the database
                    IItemRegister iosi = ObjectService.GetItemByKey(itemRegisterKey);

                    // Whatever GetItemByKey returns is wrapped as is and tagged with the current
                    // InventoryItem.
                    registerYears.Add(CreateRegister(iosi));
                }
                
            }
            return registerYears;
        }

        /// <summary>
        /// Shared wrapper so fetched registers carry the same InventoryItem reference as injected
        /// ones.
        /// </summary>
        private UIItemRegister CreateRegister(IItemRegister register)
        {
            UIItemRegister uiRegister = new UIItemRegister(register);
            uiRegister.InventoryItem = InventoryItem;

            return uiRegister;
        }
    }
}
