using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    /// <summary>
    /// Lists the company's bank-feed rules and opens a single rule for editing or creation.
    /// Deleting goes through the bank feed rule service.
    /// </summary>
    public class BankFeedsTransactionRuleListController : BaseControllerBusinessObject<IBankFeedRuleService, IBankFeedRule, UIBankFeedRule>
    {
        private bool _showInactive;
        private UIBankFeedStatementLine _currentBankStatementLine;
        private UIAccountLookup _defaultApplyToAccount;

        public BankFeedsTransactionRuleListController()
        {
            // The rule list is loaded on a background worker rather than on the UI thread.
            LoadDataOnBackgroundWorker = true;
        }

        public IBankFeedsRuleListContext Context
        {
            get { return base.Context as IBankFeedsRuleListContext; }
        }

        protected override IEnumerable<IBankFeedRule> GetDataObjectList()
        {
            // Rules are always sorted by name. Inactive rules are left out unless ShowInactive is set.
            return Context.GetContainerObject().BankFeedRules.Where(a => _showInactive || a.IsActive).OrderBy(a => a.Name);
        }

        #region Close Method

        protected override IDeletingService GetDeletingService()
        {
            return Context.CreateService<IBankFeedRuleService>();
        }

        #endregion

        /// <summary>
        /// Gets and set the show active sates of the rule list
        /// </summary>
        public bool ShowInactive
        {
            get
            {
                return _showInactive;
            }

            set
            {
                _showInactive = value;
            }
        }

        /// <summary>
        /// Refreshes the grid based on the Active state of the DataControl
        /// </summary>
        public void RefreshGridWithActiveStatus()
        {
            // Reloads the list from the container, sorted by name.
            DataList.ReloadItems(GetDataObjectList());
        }

        #region External Call Controller

        /// <summary>
        /// Gets the current bank feeds statement line.
        /// </summary>
        /// <value>The current bank feeds statement line.</value>
        public UIBankFeedStatementLine CurrentBankStatementLine
        {
            get
            {
                // Read lazily from the entity parameters and cached after the first non-null hit.
                // Index 0 is used only when at least two parameters are present; otherwise this
                // stays null and is looked up again on the next read.
                if (_currentBankStatementLine == null)
                {
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Count() >= 2)
                        {
                            _currentBankStatementLine = EntInfo.Parameters[0] as UIBankFeedStatementLine;
                        }
                    }
                }
                return _currentBankStatementLine;
            }
        }

        /// <summary>
        /// The default account to use as the Apply to Account
        /// </summary>
        public UIAccountLookup DefaultApplyToAccount
        {
            get
            {
                // Uses index 1 under the same rule as CurrentBankStatementLine: it needs at least
                // two parameters and is cached once non-null.
                if (_defaultApplyToAccount == null)
                {
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Count() >= 2)
                        {
                            _defaultApplyToAccount = EntInfo.Parameters[1] as UIAccountLookup;
                        }
                    }
                }
                return _defaultApplyToAccount;
            }
        }

        /// <summary>
        /// Launches the bank feed rule detail.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="ruleType">The rule type.</param>
        /// <param name="refresh"></param>
        public void LaunchBankFeedsRuleDetail(UIBankFeedRule rule, BankFeedRuleType ruleType, BeginNotificationRefreshMethod refresh)
        {
            EntityInfo entInfo;
            // Both modes pass the rule type as the third parameter and leave the first two null,
            // so the detail view opens without a statement line or a default account.
            if (rule != null)   // Edit Mode
            {
                entInfo = new EntityInfo(typeof(UIBankFeedRule),
                rule.Id,
                EditMode.Edit, new object[] { null, null, ruleType });
            }
            else    // Add New Mode
            {
                entInfo = new EntityInfo(typeof(UIBankFeedRule), null, EditMode.AddNew, new object[] { null, null, ruleType });
            }

            // The refresh callback is handed to the presenter so the list can be reloaded after
            // the detail view saves.
            Context.Presenter.ShowUIView(UIViewType.BankFeedRule, entInfo, refresh);
        }
        #endregion
    }
}
