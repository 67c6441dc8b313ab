/*
 * Loads transactions for a date and id range from the transaction journal context and narrows them
 * to one journal view, such as cash-basis receipts, disbursements or trial balance.
 * GetDataObjectList fetches through GetDataContainer, then PerformFiltering keeps rows by source
 * journal, business event type and period-13 status, all chosen from JournalSubType and the
 * filter's year-end setting. Changing either property after the list has loaded triggers a reload.
 * For online files a second background worker then fetches attachment counts in pages and flags
 * the rows that have attachments; TransactionJournalFilter holds the range and raises change
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.CashTransactions;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class TransactionJournalController : BaseControllerBusinessObject
        <IPresentationService, IFindTransactionDebitCredit, UIFindTransactionDebitCreditSummary>
    {
        /// <summary>
        /// Business event types allowed for each subtype; a subtype with no entry here accepts
        /// every event type in PerformFiltering.
        /// </summary>
        private readonly IDictionary<TransactionJournalSubType, IList<BusinessEventOfType>> _subTypeEventTypes =
            new Dictionary<TransactionJournalSubType, IList<BusinessEventOfType>>
                {
                    {
                        TransactionJournalSubType.ReceiptsCashBasis,
                        new List<BusinessEventOfType>
                            {
                                BusinessEventOfType.ReceivePayment,
                                BusinessEventOfType.MoneyReceived,
                                BusinessEventOfType.AccountTransfer
                            }
                    },
                    {
                        TransactionJournalSubType.DisbursementsCashBasis,
                        new List<BusinessEventOfType>
                            {
                                BusinessEventOfType.PayBills,
                                BusinessEventOfType.SpendMoney,
                                BusinessEventOfType.MoneyPayment,
                                BusinessEventOfType.PayEmployees
                            }
                    }
                };

        private TransactionJournalSubType _journalSubType;

        private TransactionJournalFilter _journalFilter;

        public TransactionJournalController()
        {
            // The list loads on a background worker, and WorkCompleted runs once that load
            // finishes.
            LoadDataOnBackgroundWorker = true;
        }

        public TransactionJournalSubType JournalSubType
        {
            get { return _journalSubType; }
            set
            {
                _journalSubType = value;
                // Before the first load only the field is stored; once data is loaded the change
                // resets it on the background worker.
                if (IsDataListLoaded)
                {
                    InvokeBackgroundResetData();
                }
            }
        }

        public TransactionJournalFilter JournalFilter
        {
            get { return _journalFilter; }
            set
            {
                _journalFilter = value;
                if (IsDataListLoaded)
                {
                    // Unlike JournalSubType, a filter change resets the data through ResetData
                    // rather than the background reset.
                    ResetData();
                }
            }
        }

        private ITransactionJournalContext Context
        {
            // Gives null when the base context is not an ITransactionJournalContext; the members
            // below that read Context assume it is one.
            get { return base.Context as ITransactionJournalContext; }
        }

        #region Overrides of BaseControllerBusinessObject

        protected override IEnumerable<IFindTransactionDebitCredit> GetDataObjectList()
        {
            return PerformFiltering(GetDataContainer());
        }

        #endregion

        internal IEnumerable<IFindTransactionDebitCredit> PerformFiltering(IEnumerable<IFindTransactionDebitCredit> list)
        {
            if (list == null)
            {
                return null;
            }

            // Defaults: need13Period is false and all is All, which lets every row pass the
            // period-13 test unless SetPeriod13Option replaces both.
            var need13Period = false;
            int all = (int) Period13LoadOptionForIntolerantDelegate.All;

            SourceJournalType sourceJournalType;

            // Only the all-financial-transactions, trial-balance and unmatched subtypes take their
            // period-13 setting from the filter; the other subtypes keep the defaults.
            switch (JournalSubType)
            {
                case TransactionJournalSubType.ReceiptsCashBasis:
                    sourceJournalType = SourceJournalType.CustomerReceipt;
                    break;
                case TransactionJournalSubType.DisbursementsCashBasis:
                    sourceJournalType = SourceJournalType.SupplierPayment;
                    break;
                case TransactionJournalSubType.DisbursementsAccrualBasis:
                    sourceJournalType = SourceJournalType.SupplierPayment;
                    break;
                case TransactionJournalSubType.AllFinancialTransactions:
                    sourceJournalType = SourceJournalType.GeneralJournal;
                    SetPeriod13Option(out all, out need13Period);
                    break;
                case TransactionJournalSubType.TrialBalance:
                    sourceJournalType = SourceJournalType.TrialBalance;
                    SetPeriod13Option(out all, out need13Period);
                    break;
                case TransactionJournalSubType.PurchasesCashBasis:
                    sourceJournalType = SourceJournalType.Spend;
                    break;
                case TransactionJournalSubType.ReceiptsAccrualBasis:
                    sourceJournalType = SourceJournalType.Receipt;
                    break;
                default:
                    // Undefined matches every source journal in the test below.
                    sourceJournalType = SourceJournalType.Undefined;
                    SetPeriod13Option(out all, out need13Period);
                    break;
            }

            return list.Where(x =>
                              {
                                  // Example: for ReceiptsCashBasis a CustomerReceipt row whose
                                  // event type is ReceivePayment goes on to the period-13 test,
                                  // while a SupplierPayment row, or a CustomerReceipt row with an
                                  // event type not in the list, is dropped.
                                  if (x.SourceJournal == sourceJournalType || sourceJournalType == SourceJournalType.Undefined)
                                  {
                                      if (!_subTypeEventTypes.ContainsKey(JournalSubType) ||
                                          _subTypeEventTypes[JournalSubType].Contains(
                                              (BusinessEventOfType) x.BusinessEventType))
                                      {
                                          // When all is All every row passes; when all is
                                          // IncludedOnly only rows whose IsPeriod13 equals
                                          // need13Period pass.
                                          return x.IsPeriod13 == need13Period || all == (int) Period13LoadOptionForIntolerantDelegate.All;
                                      }
                                  }
                                  return false;
                              });
        }

        /// <summary>
        /// Turns the period-13 option into the pair PerformFiltering tests: NoPeriod13 keeps only
        /// rows that are not period 13, BigPictureYearEnd keeps only period-13 rows, and
        /// OnlyPeriod13 or any other value keeps every row.
        /// </summary>
        internal void SetPeriod13Option(out int all, out bool need13Period)
        {
            switch (GetPeriod13Option())
            {
                case Period13Options.NoPeriod13:
                    need13Period = false;
                    all = (int) Period13LoadOptionForIntolerantDelegate.IncludedOnly;
                    return;
                case Period13Options.OnlyPeriod13:
                    need13Period = true;
                    all = (int) Period13LoadOptionForIntolerantDelegate.All;
                    return;
                case Period13Options.BigPictureYearEnd:
                    need13Period = true;
                    all = (int) Period13LoadOptionForIntolerantDelegate.IncludedOnly;
                    return;
                default:
                    need13Period = true;
                    all = (int) Period13LoadOptionForIntolerantDelegate.All;
                    return;
            }
        }

        #region Overrides of BaseControllerStandard

        protected override void WorkCompleted(RunWorkerCompletedEventArgs e)
        {
            base.WorkCompleted(e);

            // The attachment lookup runs only for online files, and only after the main load,
            // because it updates rows already in DataList.
            if (!Context.IsOnlineFile) return;

            var backgroundWorker = new BackgroundWorker();

            backgroundWorker.DoWork += AttachmentLookupDoWork;

            backgroundWorker.RunWorkerCompleted += AttachmentLookupCompleted;

            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Fires the notification whether the lookup succeeded or failed, since the completion
        /// arguments are not inspected.
        /// </summary>
        private static void AttachmentLookupCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UIContext.FireAttachmentNotification();
        }

        #endregion
        
        protected IEnumerable<IFindTransactionDebitCredit> GetDataContainer()
        {
            // The upper date bound passes through GetEndOfDay before the query, while the lower
            // bound is passed unchanged.
            DateTime endDate = DateUtility.GetEndOfDay(JournalFilter.ToDate);

            // This query always passes OnlyPeriod13, and period-13 narrowing is left to
            // PerformFiltering.
            var result = Context.GetTransactionsByAccount(null,
                JournalFilter.FromDate,
                endDate,
                null,
                JournalFilter.FromId,
                JournalFilter.ToId,
                null,
                null,
                "",
                Period13Options.OnlyPeriod13);

            return result.JournalTransactionList;
        }

        internal Period13Options GetPeriod13Option()
        {
            // Only the trial-balance, all-financial-transactions and transactions subtypes follow
            // the filter's year-end choice; every other subtype gets OnlyPeriod13.
            if (JournalSubType != TransactionJournalSubType.TrialBalance &&
                JournalSubType != TransactionJournalSubType.AllFinancialTransactions &&
                JournalSubType != TransactionJournalSubType.Transactions)
            {
                return Period13Options.OnlyPeriod13;
            }

            // Example: Exclude gives NoPeriod13, which SetPeriod13Option turns into need13Period
            // false with IncludedOnly, so period-13 rows are dropped; an unmatched value falls
            // through to OnlyPeriod13.
            switch (JournalFilter.TransactionYearEndType)
            {
                case FindTransactionYearEndType.All:
                    return Period13Options.OnlyPeriod13;
                case FindTransactionYearEndType.Exclude:
                    return Period13Options.NoPeriod13;
                case FindTransactionYearEndType.Include:
                    return Period13Options.BigPictureYearEnd;
            }

            return Period13Options.OnlyPeriod13;
        }

        public Dictionary<string, int> GetAttachmentCounts(string relationshipKey, List<string> list)
        {
            var dictionary = new Dictionary<string, int>();
            // Counts are requested in pages of PageSizeOfHasAttachmentIndicatorRequestCall ids;
            // with a page size of 50, 120 ids take three calls of 50, 50 and 20.
            for (int position = 0; position < list.Count; position += AttachmentContext.PageSizeOfHasAttachmentIndicatorRequestCall)
            {
                List<string> sublist = list.Skip(position).Take(AttachmentContext.PageSizeOfHasAttachmentIndicatorRequestCall).ToList();
                IDictionary<string, int> tempDictionary = Context.GetAttachmentCount(relationshipKey, sublist);

                
                // Each page's pairs are merged into a newly built dictionary, and a pair already
                // present with the same value is kept once.
                dictionary = dictionary.Union(tempDictionary).ToDictionary(pair => pair.Key, pair => pair.Value);
            }
            return dictionary;
        }
        
        public void AttachmentLookupDoWork(object sender, DoWorkEventArgs e)
        {
            // The transactions are fetched again rather than read from DataList, so the ids come
            // from a fresh query with the current filter that has not passed through
            // PerformFiltering.
            var transactionids = GetDataContainer()
                .Select(transaction => new {transaction.BusinessEventUid})
                .ToList();

            // No transactions means no attachment calls and no row updates.
            if (transactionids.Count == 0)
                return;

            var idlist = transactionids.Select(t => (t.BusinessEventUid).ToString()).ToList();

            Dictionary<string, int> result = GetAttachmentCounts("JournalUID", idlist);

            // Only summary rows in DataList are updated; a row whose uid has no returned count
            // keeps its current HasAttachments value.
            var combineList = DataList.OfType<UIFindTransactionDebitCreditSummary>();

            foreach (var datalist in combineList)
            {
                string businessEventUid = datalist.BusinessObject.BusinessEventUid.ToString();
                if (result.ContainsKey(businessEventUid))
                {
                    // Runs on the lookup worker's thread; the completion handler then fires the
                    // attachment notification.
                    datalist.HasAttachments = result[businessEventUid] > 0;
                }
            }
        }

        public string GetGroupText(UIFindTransactionDebitCreditSummary transaction)
        {
            if (transaction == null)
            {
                return string.Empty;
            }

            var text = string.Empty;

            // Only the Transactions subtype starts the heading with the source. Example: a
            // period-13 row with a payee shown gives source, date, then "[Yr-End Adj] " and the
            // payee, each separated by two spaces except the last.
            if (JournalSubType == TransactionJournalSubType.Transactions)
            {
                text += transaction.Src + "  ";
            }

            if (transaction.Date != null)
                text += transaction.Date.Value.ToString("d") + "  ";

            if (transaction.IsPeriod13)
                text += "[Yr-End Adj] ";

            // The payee is used only when it is non-empty and the company preference displays
            // payees; otherwise the memo is used if present.
            if (!string.IsNullOrEmpty(transaction.Payee) && CompanyPreferences.DisplayPayee)
                text += transaction.Payee;
            else if (!string.IsNullOrEmpty(transaction.Memo))
                text += transaction.Memo;
            return text;
        }

        public bool UserHasAccessToDisbursementsTab()
        {
            // Access is granted unless both entitlements are denied; any other HasEntitlement
            // value counts as allowed.
            return Context.CurrentUser.HasEntitlement(SystemEntitlementId.OnlineBanking) != HasEntitlement.Denied ||
                   Context.CurrentUser.HasEntitlement(SystemEntitlementId.DisbursementsReport) != HasEntitlement.Denied;
        }

        public bool UserHasAccessToReceiptsTab()
        {
            // Same rule as the disbursements tab, applied to the invoice and quote entitlements.
            return Context.CurrentUser.HasEntitlement(SystemEntitlementId.CreateInvoice) != HasEntitlement.Denied ||
                   Context.CurrentUser.HasEntitlement(SystemEntitlementId.CreateQuote) != HasEntitlement.Denied;
        }
    }

    /// <summary>
    /// Date range, id range and year-end choice for the transaction journal; each setter raises
    /// PropertyChanged only when the new value differs from the stored one.
    /// </summary>
    [Serializable]
    public class TransactionJournalFilter : INotifyPropertyChanged
    {
        private DateTime _fromDate;

        private DateTime _toDate;

        private string _fromId;

        private string _toId;

        private FindTransactionYearEndType _transactionYearEndType;

        public TransactionJournalFilter()
        {
            // Defaults to the first day of the client's current month through today, with empty
            // ids and all year-end rows.
            FromDate = DateUtility.GetFirstDayOfThisMonth(DateUtility.TodayForClient());
            ToDate = DateUtility.TodayForClient();
            FromId = string.Empty;
            ToId = string.Empty;
            TransactionYearEndType = FindTransactionYearEndType.All;
            ToDateUserCustomized = false;
        }

        //set this to false so we can set a default date for the controller
        //based on the module or event it's opened from
        public bool ToDateUserCustomized { get; set; }

        /// <summary>
        /// Does nothing when ToDateUserCustomized is true; otherwise a payroll launch moves ToDate
        /// to a week from today and any other launch sets it to today.
        /// </summary>
        public void SetDefaultToDateForModuleLaunch(bool openedFromPayrollModule)
        {
            if (ToDateUserCustomized)
                return;

            ToDate = openedFromPayrollModule ? DateUtility.OneWeekFromTodayForClient() : DateUtility.TodayForClient();
        }

        /// <summary>
        /// The event's backing field is excluded from serialization, so subscribers are not
        /// serialized with the filter.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                if (_fromDate != value)
                {
                    _fromDate = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("FromDate"));
                }
            }
        }

        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                if (_toDate != value)
                {
                    _toDate = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("ToDate"));
                }
            }
        }

        public string FromId
        {
            get
            {
                // A null id reads back as empty, but the setter stores null as given and compares
                // against the raw field.
                if (_fromId != null)
                    return _fromId;
                return string.Empty;
            }
            set
            {
                if (_fromId != value)
                {
                    _fromId = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("FromId"));
                }
            }
        }

        public string ToId
        {
            get
            {
                if (_toId != null)
                    return _toId;
                return string.Empty;
            }
            set
            {
                if (_toId != value)
                {
                    _toId = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("ToId"));
                }
            }
        }

        public FindTransactionYearEndType TransactionYearEndType
        {
            get { return _transactionYearEndType; }
            set
            {
                if (_transactionYearEndType != value)
                {
                    _transactionYearEndType = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("TransactionYearEndType"));
                }
            }
        }
    }
}
