/*
 * Manages a user's choice and ordering of business insights panels, stored as one delimited string
 * in a user property. The static default list holds every known insight with its group and a sort
 * order taken from the insight type's hash code. Reading CustomiseList fetches the property, seeds
 * it from the default list on first use, and parses it back into settings. The parse drops two
 * insight types for the ARLiveEssentials product. saveList serialises a list into the same format
 * and inserts or updates the property.
 */
using System;
using System.Collections.Generic;

using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Resources;


namespace VALNEVIK.Huxley.UI.Controllers.BusinessInsights
{
    public class BusinessInsightsCustomiseController : BaseController
    {
        #region fields      
        /// <summary>
        /// Shared by all instances and built once through TypeList.
        /// </summary>
        private static IList<BICustomiseSetting> _list;
        private IUserPropertyService _objectService;
        /// <summary>
        /// Holds the property last read by CustomiseList; saveList creates a new one when it is
        /// null.
        /// </summary>
        private IUserPropertyString _userProperty;
        /// <summary>
        /// Rows end with ';' and columns within a row are separated by ','; see genSaveString.
        /// </summary>
        private const char row_seperator = ';';
        private const char col_seperator = ',';
        #endregion
        #region properties

        /// <summary>
        /// Gets the list of BusinessInsights type
        /// </summary>
        public static IList<BICustomiseSetting> TypeList
        {
            get 
            {
                if (_list == null)
                {
                    _list = getTypeList();                 
                }
                return _list;
            }
        }

        public IList<BICustomiseSetting> CustomiseList
        {
            get
            {
                // Re-read from the service on every access rather than cached between reads.
                _userProperty = (IUserPropertyString)ObjectService.GetPropertyByName(Constants.BusinessInsight_UserSetting_Constant);
                if (_userProperty == null)
                {
                    // With no stored property, _userProperty is null here, so saveList creates and
                    // stores a new property holding the default list before it is read again; if
                    // that still finds nothing, an empty list is returned.
                    saveList(TypeList);
                    _userProperty = (IUserPropertyString)ObjectService.GetPropertyByName(Constants.BusinessInsight_UserSetting_Constant);
                    if (_userProperty == null) return new List<BICustomiseSetting>();
                }

                return getCustomiseListFromString(_userProperty.Value);              
            }        
        }

        public IUserPropertyService ObjectService
        {
            get 
            {
                if (_objectService == null)
                {
                    _objectService = Context.CreateService<IUserPropertyService>();
                }
            
                return _objectService;
            }
        }
        #endregion

        #region method
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
        }

        private static IList<BICustomiseSetting> getTypeList()
        {
            // Assigns the shared field directly as well as returning it, so TypeList's assignment
            // stores the same list.
            _list = new List<BICustomiseSetting>();

            _list.Add(genType(BusinessInsightsGroups.Cashflow, BusinessInsightsType.AccountBalance));
            _list.Add(genType(BusinessInsightsGroups.Cashflow, BusinessInsightsType.Budget));
            _list.Add(genType(BusinessInsightsGroups.Cashflow, BusinessInsightsType.CashBalance));
            _list.Add(genType(BusinessInsightsGroups.Cashflow, BusinessInsightsType.IncomeAndExpence));
            _list.Add(genType(BusinessInsightsGroups.Cashflow, BusinessInsightsType.NetProfit));
            _list.Add(genType(BusinessInsightsGroups.Cashflow, BusinessInsightsType.NetProfitBeforTax));
            _list.Add(genType(BusinessInsightsGroups.Cashflow, BusinessInsightsType.ProfitMargin));

            _list.Add(genType(BusinessInsightsGroups.Debtors, BusinessInsightsType.AccountReceivable));
            _list.Add(genType(BusinessInsightsGroups.Debtors, BusinessInsightsType.AverageCollectionPeriod));
            _list.Add(genType(BusinessInsightsGroups.Debtors, BusinessInsightsType.OverDueAccounts));
            _list.Add(genType(BusinessInsightsGroups.Debtors, BusinessInsightsType.OverDueAccountsAverageDays));
            
            _list.Add(genType(BusinessInsightsGroups.Creditors, BusinessInsightsType.AccountPayable));
            _list.Add(genType(BusinessInsightsGroups.Creditors, BusinessInsightsType.OverDuebills));
            _list.Add(genType(BusinessInsightsGroups.Creditors, BusinessInsightsType.OverDuebillsAverageDays));
            _list.Add(genType(BusinessInsightsGroups.Creditors, BusinessInsightsType.AverageCreditPeriod));
          
            _list.Add(genType(BusinessInsightsGroups.Product, BusinessInsightsType.InventoryTurnoverDays));
            _list.Add(genType(BusinessInsightsGroups.Product, BusinessInsightsType.SaletoInventoryRatio));
            _list.Add(genType(BusinessInsightsGroups.Product, BusinessInsightsType.FinishedStock));
            _list.Add(genType(BusinessInsightsGroups.Product, BusinessInsightsType.SalesGraph));
            
            _list.Add(genType(BusinessInsightsGroups.SalesRatios, BusinessInsightsType.TopCustomersSales));
            _list.Add(genType(BusinessInsightsGroups.SalesRatios, BusinessInsightsType.GrossMargin));
            _list.Add(genType(BusinessInsightsGroups.SalesRatios, BusinessInsightsType.TopClientSales));            
            _list.Add(genType(BusinessInsightsGroups.SalesRatios, BusinessInsightsType.OperationExpencesToSales));

            _list.Add(genType(BusinessInsightsGroups.KeyNumbers, BusinessInsightsType.BIMClosingbalance));
            
            _list.Add(genType(BusinessInsightsGroups.MyAccount, BusinessInsightsType.MyCashBalance));
            _list.Add(genType(BusinessInsightsGroups.MyAccount, BusinessInsightsType.MyCashIncomeandExpense));
            _list.Add(genType(BusinessInsightsGroups.MyAccount, BusinessInsightsType.MyCashBalanceGraph));
            
            return _list;
        }

        private static BICustomiseSetting genType(BusinessInsightsGroups grp, BusinessInsightsType biType)
        {            
            // The default sort order is the type's hash code, the same number genSaveString writes
            // for the type column.
            return genType(grp, biType, biType.GetHashCode());
        }

        private static BICustomiseSetting genType(BusinessInsightsGroups grp, BusinessInsightsType biType, int order)
        {           
            return new BICustomiseSetting()
            {
               Groups = grp,
               Type = biType,
               SortOrder = order
            };
        }
       
        private string genSaveString(IList<BICustomiseSetting> customiseList)
        {
            string rt = string.Empty;
            foreach (var item in customiseList)
            {
                // Each setting becomes group,type,order followed by the row separator, with group
                // and type written as their hash codes; two settings with group 0, types 3 and 5
                // and orders 3 and 5 give "0,3,3;0,5,5;", and an empty list gives an empty string.
                rt += item.Groups.GetHashCode().ToString() + col_seperator + item.Type.GetHashCode().ToString() + col_seperator + item.SortOrder.ToString() +row_seperator;
            }
            return rt;
        }

        private IList<BICustomiseSetting> getCustomiseListFromString(string saveString)
        {
            // Splitting on ';' leaves an empty last entry from the trailing separator, which the
            // check below skips, so "0,3,3;0,5,5;" yields two rows.
            var arr = saveString.Split(row_seperator);
            string[] colArr;
            var rt = new List<BICustomiseSetting>();
            foreach (var item in arr)
            {
                if (item != string.Empty)
                {
                    // Each non-empty row must have at least three integer columns, or the indexing
                    // or Convert.ToInt32 throws.
                    colArr = item.Split(col_seperator);
                    var group = (BusinessInsightsGroups)Convert.ToInt32(colArr[0]);
                    var type = (BusinessInsightsType)Convert.ToInt32(colArr[1]);
                    // For ARLiveEssentials, NetProfit and OverDuebillsAverageDays rows are skipped
                    // when reading but stay in the stored string until a filtered list is saved
                    // again.
                    if(ProductCode == Huxley.API.Configuration.ProductCode.ARLiveEssentials && type == BusinessInsightsType.NetProfit) continue;
                    if (ProductCode == Huxley.API.Configuration.ProductCode.ARLiveEssentials && type == BusinessInsightsType.OverDuebillsAverageDays) continue;
                    rt.Add(createUIBusinessInsightsCustomise(group, type, Convert.ToInt32(colArr[2])));
                }
            }
            return rt;
        }

        private BICustomiseSetting createUIBusinessInsightsCustomise(BusinessInsightsGroups Group, BusinessInsightsType Type, int SortOrder)
        {
            return new BICustomiseSetting()
            {
                Groups = Group,
                Type = Type,
                SortOrder = SortOrder
            };
            
        }       

        public void saveList(IList<BICustomiseSetting> customiseList)
        {
            if (_userProperty == null) {
               
                // When no property has been read yet, a new one is created for the current user
                // with an empty value before being filled below.
                _userProperty = ObjectService.GetNewUserPropertyString(Constants.BusinessInsight_UserSetting_Constant, Context.CurrentUser.Id, "");               
            }
            _userProperty.Value = genSaveString(customiseList);
            // New properties are inserted and existing ones updated, so repeated saves rewrite the
            // same property.
            if (_userProperty.IsNew)
                ObjectService.InsertProperty(_userProperty);
            else
                ObjectService.UpdateProperty(_userProperty);
        }

        #endregion
    }
}
