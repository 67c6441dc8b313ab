/*
 * Backs the screen that looks for unreconciled journal transactions to match one bank feed
 * statement line. The statement line and the account arrive as the first two entries of
 * EntInfo.Parameters and are read lazily. The search filter is seeded from them on first use and
 * sent as a DTO to Context.GetUnreconciledJournalTransactions. Checked rows are remembered by
 * JournalLineId across a data reset and checked again after the next list load. Helper methods
 * supply the amount column caption, an exact-amount check, the details returned for a chosen line
 * and a summary text.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Sales.Invoices;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;

#endregion

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    public class BankFeedsFindTransactionController : BaseControllerBusinessObject<
        IPresentationService,
        IBankFeedsFindTransactionJournalLineSummary,
        UIBankFeedsFindTransactionJournalLineSummary>,
        ICheckedItemController
    {
        private UIBankFeedsFindTransactionFilter _bankFeedsFindTransactionFilter;
        private UIBankFeedStatementLine _bankStatementLine;

        private UIAccountLookup _account;

        /// <summary>
        /// Built once, on first read. With two or more parameters it is seeded from Account.Id and
        /// the statement line's amount, date and credit flag, so both properties must be non-null
        /// by then. With fewer parameters it keeps its default state and, being non-null, is never
        /// seeded later.
        /// </summary>
        public UIBankFeedsFindTransactionFilter BankFeedsFindTransactionFilter
        {
            get
            {
                if (_bankFeedsFindTransactionFilter == null)
                {
                    _bankFeedsFindTransactionFilter = new UIBankFeedsFindTransactionFilter();
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Count() >= 2)
                        {
                            var accountId = Account.Id;
                            _bankFeedsFindTransactionFilter.UpdateFilter(accountId, null, BankStatementLine.Amount, BankStatementLine.Date, BankStatementLine.IsCredit);
                        }
                    }
                }
                return _bankFeedsFindTransactionFilter;
            }
            // An assigned filter skips the seeding above and is what GetDataObjectList converts on
            // the next load.
            set { _bankFeedsFindTransactionFilter = value; }
        }

        public new IBankFeedsFindTransactionContext Context
        {
            get { return (IBankFeedsFindTransactionContext) base.Context; }
        }

        /// <summary>
        /// Evaluated on every read, so it reflects the current DataList rather than a snapshot.
        /// </summary>
        public IEnumerable<IUICheckable> CheckedItems
        {
            get { return DataList.Cast<IUICheckable>().Where(s => s.Checked); }
        }

        /// <summary>
        /// JournalLineIds that were checked before a reset; null when there is nothing to restore.
        /// </summary>
        private List<int> _oldCheckedItemsId;

        protected override void OnResetData(bool repopulateOnly)
        {
            if (IsDataListLoaded)
            {
                _oldCheckedItemsId =
                    DataList.Where(x => x.Checked)
                        .Select(x => x.JournalLineId)
                        .ToList();
            }

            // The ids are captured before calling the base reset, so they come from the list as it
            // stood before the reset.
            base.OnResetData(repopulateOnly);
        }

        protected override void OnAfterDataListLoaded(UIModelList<UIBankFeedsFindTransactionJournalLineSummary, IBankFeedsFindTransactionJournalLineSummary> list)
        {
            base.OnAfterDataListLoaded(list);

            if (_oldCheckedItemsId != null)
            {
                foreach (var x in list.Where(a => _oldCheckedItemsId.Contains(a.JournalLineId)))
                {
                    x.Checked = true;
                }
                // Cleared so that a later load with no reset before it does not apply old
                // selections again.
                _oldCheckedItemsId = null;
            }
        }

        protected override IEnumerable<IBankFeedsFindTransactionJournalLineSummary> GetDataObjectList()
        {
            // A null container and a null line list both yield an empty sequence, so the list
            // never receives null.
            var container = Context.GetUnreconciledJournalTransactions(BankFeedsFindTransactionFilter.ConvertToDTO());
            if (container != null)
            {
                var appType = container.UnreconciledJournalLinesList;
                return appType ?? Enumerable.Empty<IBankFeedsFindTransactionJournalLineSummary>();
            }

            return Enumerable.Empty<IBankFeedsFindTransactionJournalLineSummary>();
        }

        public UIBankFeedStatementLine BankStatementLine
        {
            get
            {
                if (_bankStatementLine == null)
                {
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Count() >= 2)
                        {
                            // Stays null, and is evaluated again on each read, when fewer than two
                            // parameters were passed or parameter 0 is not a
                            // UIBankFeedStatementLine.
                            if (EntInfo.Parameters[0] is UIBankFeedStatementLine)
                            {
                                _bankStatementLine = (UIBankFeedStatementLine) EntInfo.Parameters[0];
                            }
                        }
                    }
                }
                return _bankStatementLine;
            }
        }

        public UIAccountLookup Account
        {
            get
            {
                if (_account == null)
                {
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Count() >= 2)
                        {
                            // Same lazy pattern as BankStatementLine, but read from parameter 1.
                            if (EntInfo.Parameters[1] is UIAccountLookup)
                            {
                                _account = (UIAccountLookup)EntInfo.Parameters[1];
                            }
                        }
                    }
                }
                return _account;
            }
        }

        public string GetAmountColumnCaption()
        {
            string amountColumnCaption;

            // Credit card accounts get the Payments or Charges caption, other accounts Deposits or
            // Withdrawals; a credit statement line on a credit card account gives Payments.
            if (Account.SubType == SubAccountType.CreditCard)
            {
                amountColumnCaption = BankStatementLine.IsCredit
                    ? Languages.Banking_CreditCard_Payments
                    : Languages.Banking_CreditCard_Charges;
            }
            else
            {
                amountColumnCaption = BankStatementLine.IsCredit
                    ? Languages.Banking_Deposits
                    : Languages.Banking_Withdrawals;
            }
            return amountColumnCaption;
        }

        public bool IsAmountValid(decimal selectedAmount)
        {
            // Exact decimal comparison with no tolerance; decimal equality ignores trailing zeros,
            // so 100.00 matches 100.
            return selectedAmount == BankStatementLine.Amount;
        }

        public object GetReturnDetails(UIBankFeedsFindTransactionJournalLineSummary selectedLine)
        {
            var bankFeedDetailReturnLines = new List<BankFeedsBusinessEventReturnDetailLine>();
            // A missing DateOccurred becomes DateTime's default value, and the id list and detail
            // line list are passed empty.
            var returnVal = new BankFeedsBusinessEventReturnDetails(selectedLine.BusinessEventId, selectedLine.EventId, selectedLine.DateOccurred.GetValueOrDefault(), selectedLine.Description, selectedLine.Amount, null, new List<int>(), bankFeedDetailReturnLines);
            return returnVal;
        }

        public string GetBankTransactionDetailsText()
        {
            // Date, description and amount are separated by three spaces; the short date and
            // currency formats follow the current culture.
            string txtText = string.Format("{0}   {1}   {2}",
                BankStatementLine.Date.ToShortDateString(),
                BankStatementLine.DescriptionDisplay,
                BankStatementLine.Amount.ToString("C"));

            return txtText;
        }
    }
}
