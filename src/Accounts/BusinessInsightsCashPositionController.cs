/*
 * Loads cash position summaries for business insights on a background worker and totals their
 * balances by account type. The list is sorted once when loaded. The three totals recompute from
 * DataList on every read, so they always follow the list currently loaded.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using System.Collections.Generic;
using System.Linq;


namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BusinessInsightsCashPositionController : 
        BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsCashPositionSummary, UIBusinessInsightsCashPositionSummary>
    {
        public BusinessInsightsCashPositionController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        /// <summary>
        /// The second OrderBy re-sorts the whole sequence. Because LINQ ordering is stable, the
        /// result is grouped by SubType with AccountDescription order kept inside each group.
        /// </summary>
        protected override IEnumerable<IBusinessInsightsCashPositionSummary> GetDataObjectList()
        {
            return this.ObjectService.GetCashPosition().OrderBy(s=>s.AccountDescription).OrderBy(s => s.SubType);
        }

        /// <summary>
        /// Example: bank balances of 1,500 and card balances of 400 give 1,100. Accounts of any
        /// other subtype are left out of all three totals.
        /// </summary>
        public decimal TotalBalance
        {
            get
            {
                var bankBalances =
                    DataList.Where(s => s.SubType == SubAccountType.Bank).Sum(s => s.Balance); //regular summation
                var ccardBalances =
                    DataList.Where(s => s.SubType == SubAccountType.CreditCard).Sum(s => s.Balance); // this will be treated as a negative value as CC is a liability

                return bankBalances - ccardBalances;
            }
        }

        public decimal TotalCards
        {
            get
            {

                return
                    DataList.Where(x => x.SubType == SubAccountType.CreditCard).Sum(s => s.Balance);
            }
        }

        public decimal TotalBank
        {
            get
            {
                return
                    DataList.Where(x => x.SubType == SubAccountType.Bank).Sum(s => s.Balance);
            }
        }
      }
}
