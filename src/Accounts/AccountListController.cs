/*
 * Backs an account list: it loads the context container's accounts on a background worker, keeps
 * one account type unless AccountType is AllAccounts, and sorts by type and then identifier. The
 * permission checks read the loaded DataList. Moves and the visibility toggle go through an
 * account service obtained from the context.
 */
using System.Collections.Generic;
using System.Linq;

using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Utilities.Collection;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.ViewInterfaces;
using VALNEVIK.Huxley.UI.Controllers.Asynchronous;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.ViewInterfaces;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

using Command = VALNEVIK.Huxley.UI.Controllers.Base.Command;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class AccountListController : BaseControllerBusinessObject<IPresentationAccountsService, IAccountsSummary, UIAccountSummary>
    {
        #region Constructors

        public AccountListController() : base()
        {
            // Set in the constructor so that the first load already runs on a background worker.
            LoadDataOnBackgroundWorker = true;
        }

        #endregion

        #region Public Properties

        public AccountType AccountType { get; set; }

        #endregion

        #region Property Overrides

        /// <summary>
        /// The as-cast yields null when the base context does not implement IAccountListContext.
        /// </summary>
        private IAccountListContext Context
        {
            get { return base.Context as IAccountListContext; }
        }

        #endregion

        #region Method Overrides

        protected override IEnumerable<IAccountsSummary> GetDataObjectList()
        {
            var container = Context.GetContainerObject();
            // With no container there is nothing to list, so null is returned rather than an empty
            // sequence.
            if (container == null)
                return null;            

            var accounts = container.Accounts;

            // Within a single type the AcctType sort ties on every item, so the order is by
            // Identifier alone.
            if (AccountType != AccountType.AllAccounts)
                return accounts.Where(x => x.AcctType == AccountType).OrderBy(x=>x.AcctType).ThenBy(a => a.Identifier);

            return accounts.OrderBy(a => a.AcctType).ThenBy(a => a.Identifier);
        }

        protected override IDeletingService GetDeletingService()
        {
            return Context.CreateService<IAccountContainerService>(false);
        }
        #endregion

        #region Public Methods

        public void MoveAccountUpHierarchy(IUIObject itemToMove)
        {
            if (!IsInitialised || itemToMove == null)
                return;

            // Moving up means DecrementLevel, which goes to a smaller level number. Items that are
            // not UIAccountSummary are ignored.
            if (itemToMove is UIAccountSummary)
                AccountService.DecrementLevel((itemToMove as UIAccountSummary).BusinessObject.Id);
        }

        public void MoveAccountDownHierarchy(IUIObject itemToMove)
        {
            if (!IsInitialised || itemToMove == null)
                return;

            if (itemToMove is UIAccountSummary)
                AccountService.IncrementLevel((itemToMove as UIAccountSummary).BusinessObject.Id);
        }

        /// <summary>
        /// Only accounts at level 2 or deeper can pass, and header accounts only at exactly level
        /// 2. It then looks at the account just before this one among accounts of the same type,
        /// found by sorting earlier identifiers in descending order.
        /// </summary>
        public bool IsAllowedToMoveDown(UIAccountSummary account)
        {
            // It cannot move down if it's a level 0 or level 1 account
            // or if it's a header account that isn't at level 2
            if (account != null && account.Level >= 2 && (!account.IsHeaderAccount || account.Level == 2))
            {
                // If it is the first account in its level
                // (e.g. the level's header account), it cannot move down
                var accountsWithSameLevel = (from summary in DataList
                                             where summary.AcctType == account.AcctType &&
                                             string.Compare(summary.Identifier, account.Identifier) < 0
                                             orderby summary.Identifier descending
                                             select summary).ToList();

                if (accountsWithSameLevel.Any())
                {
                    var firstAccOneHigher = accountsWithSameLevel.First();
                    // The move is allowed if that earlier account is deeper, or is a header at the
                    // same level. For example, an earlier account at level 3 allows a level 2
                    // account to move down. An earlier non-header at level 2 does not.
                    if (account.Level < firstAccOneHigher.Level ||
                        (firstAccOneHigher.IsHeaderAccount && firstAccOneHigher.Level == account.Level))
                        return true;
                }                                   
            }
            return false;
        }

        /// <summary>
        /// A null account returns false, and levels below 3 cannot move up.
        /// </summary>
        public bool IsAllowedToMoveUp(UIAccountSummary account)
        {
            // It cannot move up if it's a level 0 account
            // or a level 1 account
            return account != null && account.Level >= 3;
        }

        public bool IsAllowedToCombineAccounts(UIAccountSummary account)
        {
            // It cannot be combined if it's a header account or
            // a Foreign Currency Gain/Loss account
            return account != null && !account.IsHeaderAccount && !account.IsForeignCurrency;
        }

        /// <summary>
        /// Each read asks the context for a service, so ToggleActiveStatus's two uses may not share
        /// an instance.
        /// </summary>
        private IAccountService AccountService
        {
            get
            {
                return Context.CreateService<IAccountService>(false);
            }
        }

        public void ToggleActiveStatus(UIAccountSummary uiAccount)
        {
            if (uiAccount != null)
            {
                // Refetches the stored account by Id instead of editing the UI summary, then flips
                // IsVisible and saves it.
                IAccount acc = AccountService.GetItemById(uiAccount.Id);

                acc.IsVisible = !acc.IsVisible;
                AccountService.UpdateItem(acc);
            }
        }
        #endregion
    }
}
