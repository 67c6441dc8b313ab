/*
 * Backs the bank and credit card reconciliation screen. An account and a statement date are turned
 * into a filter that loads a data container of unreconciled journal lines. The lines are wrapped
 * into the shared DataList, and the user ticks them as cleared. The tick states drive the
 * cleared-balance arithmetic in the header, the clear-status updates sent to the journal service,
 * and the final Reconcile call, which may ask the view to confirm warnings through an event. The
 * same controller also imports statement files, builds bank-feed management addresses and reports
 * whether the account is linked to an active bank feed.
 */
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Constants;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Reporting;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Core.Warnings;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Interfaces.Controllers;
using VALNEVIK.Huxley.API.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.API.Services.Banking;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Context;
using VALNEVIK.Huxley.Loggers;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Interface;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore;
using VALNEVIK.Huxley.UI.Controllers.Utils;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;
using VALNEVIK.Huxley.UI.Controllers.Utils.EventArguments;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.Utilities.Extensions;
using VALNEVIK.Huxley.Utilities.General;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    /// <summary>
    /// Most members read and write three pieces of shared state: ReconcileAccountHeader, DataList
    /// and the container loaded through Context. ResetContainer replaces that container, and the
    /// rest of the controller reads from it.
    /// </summary>
    public class ReconcileAccountsController : BaseController, IOnlineBackupRestoreEnabled
    {
        /// <summary>
        /// Header for the screen: the selected account, statement date, new and calculated balances
        /// and the out-of-balance figure. CalculateReconcileAccountHeader creates it when it is
        /// still null and defaults are requested.
        /// </summary>
        private IReconcileAccountsHeader _reconcileAccountHeader;
        /// <summary>
        /// Rows shown to the user. Each row's ClearedCheckState is the tick the user sees, which
        /// can differ from BusinessObject.Cleared until UpdateJournalLinesClearStatus brings them
        /// back in line.
        /// </summary>
        public UIReconcileTransactionJournalLineSummaryList DataList;
        /// <summary>
        /// Filled lazily by ConnectedBankAccounts on first read and then kept for the life of the
        /// controller.
        /// </summary>
        private IEnumerable<IBankFeedAccount> _connectedBankAccounts;
        private IOnlineBackupRestoreHelper _onlineBackupRestoreHelper;

        /// <summary>
        /// With this constructor the backup/restore helper stays null until
        /// IsOnlineBackupRestoreEnabled creates one.
        /// </summary>
        public ReconcileAccountsController()
        {
        }

        public ReconcileAccountsController(IOnlineBackupRestoreHelper onlineBackupRestoreHelper)
        {
            // Unlike the parameterless constructor, this one rejects a null helper at once.
            _onlineBackupRestoreHelper = onlineBackupRestoreHelper ?? throw new ArgumentNullException(nameof(onlineBackupRestoreHelper));
        }
        
        #region Controller Services

        private IJournalService _journalService;
        /// <summary>
        /// Created on first use from the context and reused after that. PresentationService below
        /// follows the same pattern.
        /// </summary>
        public IJournalService JournalService => _journalService ?? (_journalService = Context.CreateService<IJournalService>());

        private IPresentationService _presentationService;
        public IPresentationService PresentationService => _presentationService ?? (_presentationService = Context.CreateService<IPresentationService>());
        #endregion

        /// <summary>
        /// Access to the preloaded days data and retrieved Last Transaction Date from iBox.
        /// (For the _lastTransDate bug)
        /// </summary>
        public DateTime? LastTransactionfromIbox { get; set; }
        
        /// <summary>
        /// The First transaction date for this account. For current FYE validation if returning a
        /// statement list for prior FYE's
        /// </summary>
        public DateTime? FirstTransactionDate { get; set; }

        /// <summary>
        /// The first read fetches and filters the feed accounts. Later reads return the stored
        /// sequence, so registration status changes made after that read are not picked up.
        /// </summary>
        public IEnumerable<IBankFeedAccount> ConnectedBankAccounts
        {
            get
            {
                if (_connectedBankAccounts == null)
                {
                    _connectedBankAccounts = GetConnectedBankAccounts();
                }

                return _connectedBankAccounts;
            }
        }

        /// <summary>
        /// True only when all four hold: the header has an account, none of the connected feed
        /// accounts has that account's id, the licence has a data file guid, and the licence serial
        /// number is not blank.
        /// </summary>
        public bool IsBankAccountUnconnected
        {
            get
            {
                return (ReconcileAccountHeader.Account != null &&
                        ConnectedBankAccounts.All(account => account.AccountId != ReconcileAccountHeader.Account.Id) &&
                        Context.CompanyLicence.DataFileGuid != null &&
                        !string.IsNullOrWhiteSpace(Context.CompanyLicence.SerialNumber)
                       );
            }
        }

        /// <summary>
        /// Equal to IsBankAccountUnconnected: the connect option is offered exactly when the
        /// account is not yet linked.
        /// </summary>
        public bool IsShowConnectBankFeed
        {
            get { return IsBankAccountUnconnected; }
        }

        /// <summary>
        /// Keeps feed accounts whose RegistrationStatus matches one of three exact strings. The
        /// comparison is case-sensitive, so any other spelling is treated as unconnected.
        /// </summary>
        private IEnumerable<IBankFeedAccount> GetConnectedBankAccounts()
        {
            var service = Context.CreateService<IBankFeedAccountService>();
            return service.GetBankFeedAccounts().
                Where(
                    x =>
                    x.RegistrationStatus == "ACTIVE" || x.RegistrationStatus == "Bank Feed Ready" ||
                    x.RegistrationStatus == "Active - Awaiting Transactions");
        }

        #region Controller Body

        /// <summary>
        /// Hides the base Context with an 'as' cast, so it yields null when the base context is not
        /// a reconcile context. GetUnReconcileJournalLineList checks for that case.
        /// </summary>
        public new IReconcileAccountsContext Context => base.Context as IReconcileAccountsContext;

        public IReconcileAccountsHeader ReconcileAccountHeader
        {
            get { return _reconcileAccountHeader; }

            set { _reconcileAccountHeader = value; }
        }

        /// <summary>
        /// Builds a new UIAccount on every read, wrapping whatever account the current container
        /// holds. Two reads therefore return different wrapper objects for the same data.
        /// </summary>
        public UIAccount Account
        {
            get
            {
                IAccount account = Context.GetContainerObject().Account;

                UIAccount uiAccount = new UIAccount(account);

                return uiAccount;
            }
        }

        /// <summary>
        /// Resolves the account to open the screen with. When an id is given, the container is
        /// reloaded only if it is missing or holds a different account. If no usable account
        /// results (null, or id 0), the first active non-header account from the lookup controller
        /// is used instead, and the container is reloaded for it with no statement date.
        /// </summary>
        public UIAccount GetDefaultAccount(int? accountId)
        {
            UIAccount defaultAccount = null;
            if (accountId != null)
            {
                if (_container == null || _container.Account == null || _container.Account.Id != accountId.Value)
                {
                    // Passes the header's statement date when a header exists; otherwise a null
                    // date goes through the filter extension.
                    ResetContainer(accountId.Value, (ReconcileAccountHeader?.BankStatementDate).SetTimeForDateToFilter());
                }

                if (_container != null)
                {
                    defaultAccount = new UIAccount(_container.Account);
                }

                // Set the new Account reference.
                SetupUIModel(defaultAccount);
            }

            if (defaultAccount == null || defaultAccount.Id == 0)
            {
                using (AccountLookupController accountLookupController = ConstructController<AccountLookupController>())
                {
                    if (accountLookupController != null)
                    {
                        // Step1 Get Bank or Credit Card
                        defaultAccount = accountLookupController.GetDefaultAccount(account => (!account.IsInactiveAccount && !account.IsHeaderAccount));
                        // Step 2: load the container for the fallback account. This assumes the
                        // lookup found an account, because defaultAccount.Id is read without a
                        // null check.
                        ResetContainer(defaultAccount.Id, null);
                    }
                }
            }
            return defaultAccount;
        }

        /// <summary>
        /// Clears the figures the user entered or that were derived for the previous account or
        /// date, and empties the row list. CalculateReconcileAccountHeader fills them again.
        /// </summary>
        public void ResetReconcileHeader()
        {
            // Null here lets CalculateReconcileAccountHeader fall back to the account's current
            // balance the next time it runs.
            ReconcileAccountHeader.NewStatementBalance = null;
            ReconcileAccountHeader.CalculatedStatementBalance = 0;
            ReconcileAccountHeader.OutOfBalance = 0;
            ReconcileAccountHeader.LastReconciledDate = null;
            DataListClear();
        }

        /// <summary>
        /// Clears the rows in place rather than replacing the list, so anything bound to the same
        /// DataList instance stays attached.
        /// </summary>
        public void DataListClear()
        {
            if (DataList != null)
            {
                DataList.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Get the first occurring bank or credit card account
        /// </summary>
        /// <param name="accountListType"> The AccountList the determines the flow if the system before retreiving the default account</param>
        public UIAccount GetFirstBankOrCreditCardAccount(AccountListType accountListType)
        {
            // Tries bank accounts first and falls back to credit card accounts only when no active
            // bank account is found. Both searches skip inactive accounts. Returns null if there
            // is no lookup controller or no match.
            UIAccount bankAccount = null;

            using (AccountLookupController accountLookupController = ConstructController<AccountLookupController>())
            {
                if (accountLookupController != null)
				{
                    // Sets the list type before the lookups so the search runs over that kind of
                    // account list.
                    accountLookupController.AccListType = accountListType;
                    bankAccount =
                        accountLookupController.GetDefaultAccount(
                            account => (account.SubType == SubAccountType.Bank && !account.IsInactiveAccount));
                    if (bankAccount == null)
                    {
                        bankAccount = accountLookupController.GetDefaultAccount(
                            account => (account.SubType == SubAccountType.CreditCard && !account.IsInactiveAccount));
                    }
				}
            }

            return bankAccount;
        }

        /// <summary>
        /// Most recently loaded container. GetDefaultAccount compares its account id to decide
        /// whether a reload is needed.
        /// </summary>
        private IReconcileAccountsContainer _container;

        /// <summary>
        /// Bug #113288. This was in the interface IReconcile, and called from the base class ReconcileDialogContainer.OnAfterNew();
        /// and CoarseReconcileContainer.OnAfterNew();. That the ReconcileAccountController must have this function is a hold over from
        /// when the BAL was merged into the Controller.
        /// </summary>
        public void ResetContainer()
        {
            // An id of 0 is passed when the header has no account yet.
            int selectedAccountId = (ReconcileAccountHeader.Account != null)
                                        ? ReconcileAccountHeader.Account.Id
                                        : 0;
            ResetContainer(selectedAccountId, ReconcileAccountHeader.BankStatementDate.SetTimeForDateToFilter());
        }

        /// <summary>
        /// Same as ResetContainer(), but passes the current list's highest change counter, row
        /// count and highest journal line id. The container load can then compare against what
        /// DataList already holds; DataListRefresh applies the result through DataListRefreshDelta
        /// when the container reports a delta refresh.
        /// </summary>
        public void ResetContainerDelta()
        {
            int selectedAccountId = (ReconcileAccountHeader.Account != null)
                                        ? ReconcileAccountHeader.Account.Id
                                        : 0;
            ResetContainer(selectedAccountId, ReconcileAccountHeader.BankStatementDate.SetTimeForDateToFilter(), GetMaxVersion(), GetRowCount(), GetMaxRecordId());
        }
        /// <summary>
        /// Passes zero for version, row count and max record id, so the filter carries no baseline
        /// taken from the rows already shown.
        /// </summary>
        protected void ResetContainer(int accountId, DateTime? statementDate)
        {
            ResetContainer(accountId, statementDate, 0UL, 0, 0);
        }

        protected void ResetContainer(int accountId, DateTime? statementDate, ulong maxVersion, int rowCount, int maxRecordId)
        {
            // The context's container is reset before the new one is requested, so the filtered
            // object returned next replaces any earlier one.
            Context.ResetContainer();
            IReconcileAccountsFilter reconcileAccountsFilter = new ReconcileAccountsFilterDTO(accountId, statementDate,
                new DeltaRefreshVersion(maxVersion, rowCount, maxRecordId));

            _container = Context.GetAccountDataContainerObject(reconcileAccountsFilter);
            // The header account is updated only when the loaded container is for the requested
            // id. If the header is null or the ids differ, the header is left as it was.
            if (ReconcileAccountHeader != null && accountId == _container.Account.Id)
            {
                //does not check container context, when account is coming from context then need to inject the container object
                if (ReconcileAccountHeader.Account == null)
                {
                    // With no account on the header yet, a new UI wrapper is created and wired up
                    // before it is assigned.
                    var acc = new UIAccount(_container.Account);
                    SetupUIModel(acc);
                    ReconcileAccountHeader.Account = acc;
                }
                else
                {
                    // An existing header account keeps its UI object, and only the business object
                    // underneath is swapped. Anything bound to the header's account keeps the same
                    // instance and sees the reloaded data.
                    ReconcileAccountHeader.Account.InjectBusinessObject(_container.Account);

                }
            }
        }
        
        /// <summary>
        /// Calculate the maximum version of the unreconciled journal lines int the list
        /// </summary>
        private ulong GetMaxVersion()
        {
            // The empty check is needed because Max throws on an empty sequence of non-nullable
            // values. An empty list yields 0, the same value a full reset passes. GetMaxRecordId
            // uses the same guard.
            if (DataList.Any() == false)
            {
                return 0;
            }

            // Each row's change counter is converted to ulong before taking the maximum. This is
            // the version value passed into the delta filter.
            return DataList.Select(tl => tl.BusinessObject.JournalLineChangeCtr.ToUlong()).Max();
        }

        /// <summary>
        /// Calculate the number of unreconciled journal lines in the list
        /// </summary>
        private int GetRowCount()
        {
            if (DataList.Any() == false)
            {
                return 0;
            }

            // Counts every row; the projection to JournalLineId does not change the count.
            return DataList.Select(tl => tl.BusinessObject.JournalLineId).Count();
        }

        /// <summary>
        /// Calculate the maximum journal line Id of the unreconciled journal lines int the list
        /// </summary>
        private int GetMaxRecordId()
        {
            if (DataList.Any() == false)
            {
                return 0;
            }

            return DataList.Select(tl => tl.BusinessObject.JournalLineId).Max();
        }

        /// <summary>
        /// Reads the whole file into memory and passes its bytes to the import service. The
        /// service's per-statement results go back through importResult, and the parsed lines are
        /// matched against existing journal lines by ProcessImportStatement. If any step throws,
        /// importResult is set to null before the exception is rethrown, so callers never see a
        /// stale result.
        /// </summary>
        public IEnumerable<UIBankStatementLine> ImportStatement(string fileName, ref IEnumerable<IStatementImportResult> importResult)
        {
            try
            {
                using (StreamReader reader = new StreamReader(fileName))
                {
                    var service = Context.CreateService<IStatementImportService>();

                    //  2.2.1      The Import interface must be able to handle the file sizes typical for BAS files – up to 5M.
                    long fileSize = reader.BaseStream.Length;
                    var file = new byte[fileSize];
                    int bytesToBeRead = reader.BaseStream.Read(file, 0, (int)fileSize);
                    // A single Read call must fill the whole buffer; a short read is treated as a
                    // failure rather than retried.
                    if (bytesToBeRead != fileSize)
                    {
                        throw new HuxleyApplicationException("Unable to read BankStatement Import file.");
                    }

                    IStatementImportFinalResult result = service.ImportStatement(file);
                    IEnumerable<IBankStatementLine> returnStatementList = result.BankStatementLines;
                    // Import results are handed back before processing starts, so they are already
                    // set if ProcessImportStatement then throws and the catch resets them.
                    importResult = result.StatementImportResults; // set the output importResult
                    return ProcessImportStatement(service, returnStatementList);
                }
            }
            catch
            {
                importResult = null;
                throw;
            }
        }
        
        /// <summary>
        /// Marks imported statement lines that already match existing unreconciled journal lines,
        /// then saves the cleared flag for every journal transaction that ends up with a cleared
        /// line. The returned UI lines come from the statement list passed in. Nothing is matched
        /// when the list is empty.
        /// </summary>
        public IEnumerable<UIBankStatementLine> ProcessImportStatement(IStatementImportService importService, IEnumerable<IBankStatementLine> bankStatementLinesInterimList)
        {
            // The service works on this copy, so later changes to the list do not touch the
            // caller's sequence.
            List<IBankStatementLine> statementList = new List<IBankStatementLine>(bankStatementLinesInterimList);

            if (bankStatementLinesInterimList != null && bankStatementLinesInterimList.Any())
            {
                // System, ticket 95155, Reconciliation -> If total IMPORT financial activity from .ofx standard bank statement not in date order
                // should one date affected per transaction
                var importDatePeriod = statementList.Max(x => x.Date); // find the last date in the transaction;

                // Journal lines are loaded for the header's account. This call also stores the
                // statement date in the session store.
                var existingJournalTransactionLineItems = GetJournalTransactionLineItems(   ReconcileAccountHeader.Account, 
                                                                                            importDatePeriod, 
                                                                                            false, null);

                if (existingJournalTransactionLineItems != null)
                {
                    List<IJournalTransactionLine> journalTransactionlines = new List<IJournalTransactionLine>();

                    // Each summary is turned into a full journal transaction line, found by its
                    // transaction id and line id, because the import service works with full
                    // lines.
                    existingJournalTransactionLineItems.ForEach(x =>
                    {
                        journalTransactionlines.Add(
                            JournalService.GetNewJournalTransactionLine(
                                new JournalTransactionLineSummary(x.JournalParent.JournalTransactionId, x.JournalLineId)));
                    });

                    // update the bank statements in the list so that it would find the statements that already exists
                    // an get the hashtags from it  (bill id)
                    importService.ClearForReconciliation(journalTransactionlines, statementList);

                    // BUG 100692, Try to save journal lines and journals if they are existing
                    List<IJournalTransaction> journalTransactions = new List<IJournalTransaction>();
                    // Collects each transaction once, and only if at least one of its journal
                    // lines is now cleared. The Contains check stops a transaction with several
                    // cleared lines from being added twice.
                    foreach (IJournalTransactionLine item in journalTransactionlines)
                    {
                        foreach(IJournalLine jl in item.Transaction.JournalLines)
                        {
                            if (jl.Cleared && !journalTransactions.Contains(item.Transaction))
                            {
                                journalTransactions.Add(item.Transaction);
                            }
                        }
                    }

                    // One call saves the clear status for every affected transaction.
                    JournalService.UpdateJournalLinesClearStatus(journalTransactions);
                    
                }
            }
            return ConvertToUIEntityList(statementList);
        }
        #region Data Prep

        /// <summary>
        /// Each line is wrapped and wired through SetupUIModel before it is added, in the same
        /// order as the input.
        /// </summary>
        private IEnumerable<UIBankStatementLine> ConvertToUIEntityList(IEnumerable<IBankStatementLine> list)
        {
            IList<UIBankStatementLine> bankStatementLines = new List<UIBankStatementLine>();
            foreach (IBankStatementLine bankStatementLine in list)
            {
                UIBankStatementLine line2 = new UIBankStatementLine(bankStatementLine);
                SetupUIModel(line2);
                bankStatementLines.Add(line2);
            }
            return bankStatementLines;
        }

        /// <summary>
        /// Keeps a date inside the range SQL Server's datetime type can store. A date before
        /// SqlDateTime.MinValue becomes that minimum plus one hour. A date within an hour of
        /// SqlDateTime.MaxValue, or later, becomes that maximum. The input's DateTimeKind is kept
        /// in both cases, and null passes through unchanged.
        /// </summary>
        private DateTime? SanitizedSqlDateTime(DateTime? statementDate)
        {
            // Check if the date is beyond the SqlDateTime.MinValue date.
            if (statementDate != null && statementDate < SqlDateTime.MinValue.Value)
            {
                return ((DateTime)SqlDateTime.MinValue).AddHours(1).ToKind(statementDate.Value.Kind);
            }

            // Check if the date is beyond the SqlDateTime.MaxValue date.
            if (statementDate != null && statementDate > SqlDateTime.MaxValue.Value.AddHours(-1))
            {
                return SqlDateTime.MaxValue.Value.ToKind(statementDate.Value.Kind);
            }

            return statementDate;
        }

        /// <summary>
        /// Loads the unreconciled lines for the account and date, then either merges them into
        /// DataList (delta mode) or rebuilds it. Ticks the user already made are carried over
        /// through currentlySelectedBusinessEventIds. With uncheckAll, every row is unticked
        /// afterwards and the change is saved.
        /// </summary>
        public void DataListRefresh(bool uncheckAll, UIAccount account, DateTime? statementDate, List<UIReconcileTransactionJournalLineSummary> currentlySelectedBusinessEventIds)
        {
            // BUG 102558
            IList<IReconcileTransactionJournalLineSummary> journalLines = 
                GetJournalTransactionLineItems( account, statementDate, false,
                                                currentlySelectedBusinessEventIds);
            // The container decides the mode: when it reports a delta refresh, the loaded lines
            // are merged into DataList instead of replacing it.
            if (Context.GetContainerObject().IsDeltaListRefresh)
            {
                DataListRefreshDelta(journalLines, currentlySelectedBusinessEventIds); 
            }
            else
            {
                if (DataList != null)
                {
                    DataListClear();
                }
                else
                {
                    // Created only here, on the first full refresh; later refreshes reuse and
                    // clear the same instance.
                    DataList = new UIReconcileTransactionJournalLineSummaryList();
                }

                foreach (IReconcileTransactionJournalLineSummary journalLine in journalLines)
                {
                    var uiJournalLine = new UIReconcileTransactionJournalLineSummary(journalLine);
                    PrepareLoadedData(uiJournalLine, journalLine, currentlySelectedBusinessEventIds);
                    SetupUIModel(uiJournalLine);
                    DataList.Add(uiJournalLine);
                }
                // One change notification is raised after all rows are added, instead of one per
                // row.
                DataList.InvokeListChanged();
            }

            if (uncheckAll)
            {
                UnCheckedJournalTransactionLineItems();
            }
        }

        /// <summary>
        /// Merges changed lines into DataList in two passes. The first pass removes every existing
        /// row that belongs to the same journal transaction or group as a changed line. The second
        /// pass inserts each changed line in date order. Nothing happens when DataList has not been
        /// created yet.
        /// </summary>
        private void DataListRefreshDelta(IEnumerable<IReconcileTransactionJournalLineSummary> journalLinesDelta, List<UIReconcileTransactionJournalLineSummary> currentlySelectedBusinessEventIds)
        {
            if (DataList != null)
            {
                foreach (IReconcileTransactionJournalLineSummary journalLineDelta in journalLinesDelta)
                {
                    // Removes all preexisting data with the same grey box id or business event
                    bool removeJournalLine = true;
                    UIReconcileTransactionJournalLineSummary uiJournalLine;
                    // Repeats until no matching row is left, because one transaction or group can
                    // have several rows in the list.
                    do
                    {
                        // For a grouped transaction, a row matches if its transaction id equals
                        // the group id or if it belongs to the same group.
                        if (journalLineDelta.JournalParent.GroupId.HasValue)
                        {
                            int? deltaTransactionGroupId = journalLineDelta.JournalParent.GroupId;
                            uiJournalLine = DataList.FirstOrDefault(jl => jl.JournalParent.JournalTransactionId == deltaTransactionGroupId ||
                                                                            jl.JournalParent.GroupId == deltaTransactionGroupId);
                        }
                        
                        else
                        {
                            int deltaTransactionId = journalLineDelta.JournalParent.JournalTransactionId;
                            // For an ungrouped transaction, only rows that are themselves
                            // ungrouped and have the same transaction id are removed. Grouped rows
                            // that share the id are left alone.
                            uiJournalLine = DataList.FirstOrDefault(jl => jl.JournalParent.GroupId == null && jl.JournalParent.JournalTransactionId == deltaTransactionId);
                        }

                        if (uiJournalLine != null)
                        {
                            DataList.Remove(uiJournalLine);
                        }
                        else
                        {
                            removeJournalLine = false; //base case
                        }
                        
                    } while (removeJournalLine);
                }

                // Add data back in orderd by date
                foreach (IReconcileTransactionJournalLineSummary journalLineDelta in journalLinesDelta)
                {
                    var uiJournalLineDelta = new UIReconcileTransactionJournalLineSummary(journalLineDelta);
                    PrepareLoadedData(uiJournalLineDelta, journalLineDelta, currentlySelectedBusinessEventIds);
                    SetupUIModel(uiJournalLineDelta);

                    // Find the previous transaction
                    UIReconcileTransactionJournalLineSummary uiJournalLine = null;
                    // Dates are compared by day only, so times of day do not split rows that fall
                    // on the same date.
                    DateTime journalParentDeltaDate = uiJournalLineDelta.JournalParentDateOccurred.GetValueOrDefault().Date;
                    List<UIReconcileTransactionJournalLineSummary> journalLines = DataList.Where(jl => jl.JournalParentDateOccurred.GetValueOrDefault().Date == journalParentDeltaDate).ToList();

                    if (journalLines.Any())
                    {
                        // Within the same day, the new row goes before the first row whose event
                        // identifier sorts after its own in an ordinal string comparison. For
                        // example, a new row with identifier B goes before an existing row C on
                        // that day.
                        uiJournalLine = journalLines.FirstOrDefault(jl => jl.JournalParentEventIdentifier.CompareTo(uiJournalLineDelta.JournalParentEventIdentifier)>0);
                    }

                    if (uiJournalLine == null)
                    {
                        // If nothing on the same day sorts after it, the new row goes before the
                        // first row with a later date. Rows with a null date never match here,
                        // because the lifted comparison is false.
                        uiJournalLine = DataList.FirstOrDefault(jl => jl.JournalParentDateOccurred > uiJournalLineDelta.JournalParentDateOccurred);
                    }

                    if (uiJournalLine == null)
                    {
                        // New ui entity will go at the end of the list
                        DataList.Add(uiJournalLineDelta);
                        continue;
                    }

                    // Inserting at the found row's index pushes that row down, which keeps the
                    // list in date-then-identifier order.
                    DataList.Insert(DataList.IndexOf(uiJournalLine), uiJournalLineDelta);
                }
                DataList.InvokeListChanged();
            }
        }

        /// <summary>
        /// Sets a row's tick. When the caller passed earlier selections, the tick saved for the
        /// same business event id is reused; otherwise the stored Cleared flag is used. This keeps
        /// the user's unsaved ticks across a reload.
        /// </summary>
        private void PrepareLoadedData( UIReconcileTransactionJournalLineSummary uiJournalLine,
                                        IReconcileTransactionJournalLineSummary journalLine,
                                        List<UIReconcileTransactionJournalLineSummary> currentlySelectedBusinessEventIds)
        {
            // BUG #107100. When saving, re-selected rows will be not be cleared
            if (currentlySelectedBusinessEventIds != null && currentlySelectedBusinessEventIds.Any(x => x.JournalParentBusinessEventId == journalLine.JournalParent.BusinessEventId))
            {
                // If several earlier rows share the business event id, the first one's tick is
                // used.
                uiJournalLine.ClearedCheckState = currentlySelectedBusinessEventIds.First(x => x.JournalParentBusinessEventId == journalLine.JournalParent.BusinessEventId).ClearedCheckState;
            }
            else
            {
                uiJournalLine.ClearedCheckState = journalLine.Cleared;
            }
        }

        /// <summary>
        /// UnCheck all the checked journal transaction line items.
        /// </summary>
        private void UnCheckedJournalTransactionLineItems()
        {
            if (DataList != null)
            {
                foreach (UIReconcileTransactionJournalLineSummary element in DataList)
                {
                    if (element.ClearedCheckState)
                    {
                        element.ClearedCheckState = false;
                    }
                }

                // update the clear status on the database
                UpdateJournalLinesClearStatus();
            }
        }

        /// <summary>
        /// Saves the user's ticks in at most two calls: one for rows newly cleared and one for rows
        /// newly uncleared. Rows whose model already matches the tick are skipped. The model's
        /// Cleared flag is updated first, so a second call with no new changes sends nothing.
        /// DataList must not be null here.
        /// </summary>
        public void UpdateJournalLinesClearStatus()
        {
            List<int> clearedJournalLineIds = new List<int>();
            List<int> nvClearedJournalLineIds = new List<int>();

            // only update the edited rows that have changes
            foreach (var element in DataList.Where(l => (l.BusinessObject.Cleared != l.ClearedCheckState)))
            {
                //update the model as well
                element.BusinessObject.Cleared = element.ClearedCheckState;
                if (element.ClearedCheckState)
                {
                    clearedJournalLineIds.Add(element.JournalLineId);
                }
                else
                {
                    nvClearedJournalLineIds.Add(element.JournalLineId);
                }
            }
            // A call is made only when there are ids, so a call with no changes does nothing.
            if (clearedJournalLineIds.Any())
            {
                JournalService.UpdateJournalLinesClearStatus(clearedJournalLineIds.ToArray(), true);
            }

            if (nvClearedJournalLineIds.Any())
            {
                JournalService.UpdateJournalLinesClearStatus(nvClearedJournalLineIds.ToArray(), false);
            }

        }

        /// <summary>
        /// Loads the unreconciled lines only when both a statement date and an account are given;
        /// otherwise it returns an empty list. The account argument only decides whether to load.
        /// The id passed on comes from the header's account, and isForCalculation and the selection
        /// list are not read here.
        /// </summary>
        public IList<IReconcileTransactionJournalLineSummary> GetJournalTransactionLineItems(UIAccount account, DateTime? statementDate, bool isForCalculation, 
            List<UIReconcileTransactionJournalLineSummary> selectedBusinessEventId)
        {
            if (statementDate != null && account != null)
            {
                // The statement date saved in the session is the header's date, clamped to the SQL
                // range. When the header has no date, today's client date is saved instead.
                SessionStore.SetDateTime(StoreKeys.REA_STATEMENT_DATE,
                    SanitizedSqlDateTime(_reconcileAccountHeader.BankStatementDate).GetValueOrDefault(DateUtility.TodayForClient()));
                return GetUnReconcileJournalLineList(((IUIAccount)ReconcileAccountHeader.Account).Id, statementDate);
            }
            return new List<IReconcileTransactionJournalLineSummary>();
        }
        #endregion
       
        /// <summary>
        /// With a reconcile context, the lines come from the container. The container is reloaded
        /// first if it holds a different account; otherwise the loaded list is reused as is,
        /// whatever date is passed in. A null list from the container becomes an empty one.
        /// </summary>
        private IList<IReconcileTransactionJournalLineSummary> GetUnReconcileJournalLineList(int accountId, DateTime? statementDate)
        {
            if (Context != null)
            {
                // The container is reloaded whenever the account differs from the loaded one,
                // whatever the date. The same account reuses the current container list.
                if (accountId != Account.Id)
                {
                    ResetContainer(accountId, statementDate.SetTimeForDateToFilter());
                }

                return Context.GetContainerObject().ReconcileAccountSummaryList ?? new List<IReconcileTransactionJournalLineSummary>();
            }

            //BUG 102558
            return   PresentationService.GetUnreconciledJournalTransactions(new ReconcileAccountsFilterDTO(accountId, 
                                                                            statementDate.SetTimeForDateToFilter(), 
                                                                            null)).ToList();
        }

        /// <summary>
        /// Returns the local-currency current balance for a local account, and the foreign balance
        /// (0 when null) for a foreign-currency account. A null account gives 0.
        /// </summary>
        public decimal GetNewStatementBalance(UIAccount account)
        {
            if (account != null)
            {
                if (account.ForeignCurrencyId == null)
                {
                    // For a local-currency account, CurrentBalance is expected to have a value;
                    // .Value throws otherwise.
                    return account.CurrentBalance.Value;
                }

                return account.CurrentBalanceForeign ?? 0;
            }
            
            return 0;
        }

        /// <summary>
        /// Sums withdrawals on ticked rows only. For a foreign-currency account the foreign amounts
        /// are used, with null counted as 0. An empty or missing list gives 0.
        /// </summary>
        public decimal? GetTotalWithdrawals()
        {
            bool isForeign = Account.ForeignCurrencyId != null;

            if (DataList != null && DataList.Any())
            {
                return DataList.Where(journalLine => journalLine.ClearedCheckState == true)
                                .Select(journalLine => isForeign ? journalLine.WithdrawalAmountForeign ?? 0 : journalLine.WithdrawalAmount).Sum();
            }

            return 0;
        }

        /// <summary>
        /// The same calculation as GetTotalWithdrawals, but for deposits on ticked rows.
        /// </summary>
        public decimal? GetTotalDeposits()
        {
            bool isForeign = Account.ForeignCurrencyId != null;
            if (DataList != null && DataList.Any())
            {
                return DataList.Where(journalLine => journalLine.ClearedCheckState == true)
                    .Select(journalLine => (isForeign ? journalLine.DepositAmountForeign ?? 0 : journalLine.DepositAmount)).Sum();
            }

            return 0;

        }

        /// <summary>
        /// Reads an optional account id from the first entry of the controller parameters. When it
        /// is present, CalculateReconcileAccountHeader uses it ahead of the id stored in the
        /// session.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // the only time this will be used in entinfo is
            // in reconciliation when creating a RA from a tax tracking journal
            // this param needs to be sent in so that the container it needs is
            // the one that the tax journal (which determines the RA bank account) is using
            // as well.
            // B106358 - After creating a tax tracking journal transaction parameters should be refreshed.
            if (EntInfo.Parameters != null)
            {
                // The parameters are cast directly to object[], so any other parameter type throws
                // here.
                var parameters = (object[]) EntInfo.Parameters;
                
                if (parameters.Any())
                {
                    // Only an int in the first slot is accepted; anything else leaves
                    // _defaultAccountId null.
                    if (parameters[0] is int)
                    {
                        _defaultAccountId = (int)parameters[0];
                    }
                }
            }
        }

        /// <summary>
        /// Account id passed in when the controller is opened. When set, it takes priority over the
        /// session's stored account id.
        /// </summary>
        private int? _defaultAccountId;
        
        /// <summary>
        /// Recomputes the header figures from the ticked rows and the container's cleared total.
        /// The calculated statement balance is the cleared total adjusted by the ticked deposits
        /// and withdrawals, and OutOfBalance is that figure minus the new statement balance. For
        /// example, a calculated 850 against a statement balance of 900 gives -50. With setDefaults
        /// and no header yet, the header is first built from the controller parameters.
        /// </summary>
        public void CalculateReconcileAccountHeader(bool setDefaults, decimal? newStatementBalance)
        {
            if (ReconcileAccountHeader != null && ReconcileAccountHeader.Account != null)
            {
                // Nothing is calculated while the container holds a different account from the
                // header, or no account. This avoids mixing one account's totals with another
                // account's rows.
                if (Context.GetContainerObject().Account == null || ReconcileAccountHeader.Account.Id != Context.GetContainerObject().Account.Id)
                {
                    return;
                }
            }

            if (setDefaults)
            {
                // Account id order: the id from the controller parameters first, then the last one
                // stored in the session.
                int? accountId = _defaultAccountId != null
                                     ? _defaultAccountId
                                     : SessionStore.GetInt(StoreKeys.REA_ACCOUNT_ID);
                if (_reconcileAccountHeader == null)
                {
                    // This method is called in controller.OnAfterAddNew()
                    _reconcileAccountHeader = new UIReconcileAccountsHeader(null, Context)
                        {
                            NewStatementBalance = EntInfo.GetParameter<decimal?>(1),
                            BankStatementDate = EntInfo.GetParameter<DateTime?>(2)
                        };

                    // May reload the container for the chosen account, so it runs before any
                    // totals are read.
                    _reconcileAccountHeader.Account = GetDefaultAccount(accountId);
                    
                }
            }

            if (newStatementBalance != null)
            {
                _reconcileAccountHeader.NewStatementBalance = newStatementBalance;
            }

            decimal? checkedItems = 0m;
            decimal? unCheckedItems = 0m;

            // Taken from the account's stored last reconcile date.
            _reconcileAccountHeader.LastReconciledDate = GetLastReconciledDate(_reconcileAccountHeader.Account);

            // Rows are loaded only the first time. Later calls reuse the current rows and their
            // ticks.
            if (DataList == null)
            {
                // The header date is clamped to the SQL range before it is used for the load.
                DataListRefresh(false, _reconcileAccountHeader.Account, SanitizedSqlDateTime(_reconcileAccountHeader.BankStatementDate),
                    currentlySelectedBusinessEventIds: null);
            }

            if (DataList != null && DataList.Any())
            {
                if (ReconcileAccountHeader != null && ReconcileAccountHeader.BankStatementDate != null)
                {
                    bool isForeign = _reconcileAccountHeader.Account.ForeignCurrencyId != null;
                    // unCheckedItems receives the sum of deposits on ticked rows, and checkedItems
                    // below receives the sum of withdrawals on ticked rows. Without a statement
                    // date both stay 0.
                    unCheckedItems =
                        DataList.Where(journalLine => journalLine.ClearedCheckState == true)
                            .Select(journalLine => (isForeign ? journalLine.DepositAmountForeign.GetValueOrDefault(0) : journalLine.DepositAmount)).Sum();

                    checkedItems =
                        DataList.Where(journalLine => journalLine.ClearedCheckState == true)
                            .Select(journalLine => (isForeign ? journalLine.WithdrawalAmountForeign.GetValueOrDefault(0) : journalLine.WithdrawalAmount)).Sum();
                }
                else
                {
                    unCheckedItems = 0m;
                    checkedItems = 0m;
                }
            }

            if (_reconcileAccountHeader.NewStatementBalance == null)
            {
                // With no balance entered, the account's current balance is used, in the account's
                // own currency.
                _reconcileAccountHeader.NewStatementBalance =
                    _reconcileAccountHeader.Account.ForeignCurrencyId == null
                        ? _reconcileAccountHeader.Account.CurrentBalance.Value
                        : _reconcileAccountHeader.Account.CurrentBalanceForeign ?? 0;
            }

            // The container's reconcile total is the starting point. If it is null, the lifted
            // arithmetic makes the calculated balance null as well.
            decimal? clearedBalance = Context.GetContainerObject().ReconcileTotal;

            decimal? calculatedStatementBalance;
            if (_reconcileAccountHeader.Account.AccountType == AccountType.Liability
                || _reconcileAccountHeader.Account.AccountType == AccountType.Income)
            {
                // Liability and income accounts use this branch: cleared deposits
                // are subtracted and cleared withdrawals added back. Example: cleared total 1000,
                // cleared deposits 200, cleared withdrawals 50 gives 1000 - 200 + 50 = 850. Any
                // other account type takes the opposite signs and gives 1000 + 200 - 50 = 1150.
                calculatedStatementBalance = clearedBalance - unCheckedItems + checkedItems;
            }
            else
            {
                calculatedStatementBalance = clearedBalance + unCheckedItems - checkedItems;
            }

            // NewStatementBalance is always set by this point, so .Value does not throw here.
            _reconcileAccountHeader.OutOfBalance = calculatedStatementBalance - _reconcileAccountHeader.NewStatementBalance.Value;

            if (ReconcileAccountHeader != null) ReconcileAccountHeader.CalculatedStatementBalance = calculatedStatementBalance;
        }

        /// <summary>
        /// Sends the ticked rows to the context. If that first call reports success, the method
        /// ends. Otherwise, when any result has Warning severity, the view is asked whether to go
        /// on, and a second call with the final flag set is made if it agrees. If no rows are
        /// ticked or the list is empty, the account is marked reconciled as at the date with no
        /// lines.
        /// </summary>
        public void Reconcile(DateTime statementDate)
        {
            IEnumerable<IReconcileTransactionJournalLineSummary> journalLines = new List<IReconcileTransactionJournalLineSummary>();
            if (DataList != null && DataList.Any())
            {
                journalLines = DataList.Where(jl => jl.ClearedCheckState).Select(jl => jl.BusinessObject).ToList();
                if (journalLines.Any())
                {
                    IEnumerable<IValidationResult> warnings;
                    if (Context.Reconcile(journalLines, statementDate, out warnings))
                        return;

                    // Warnings only
                    var proceed = true;

                    // Reuses the warnings if they are already a list; otherwise they are copied
                    // into one, so they are enumerated only once.
                    var validationResults = warnings as IList<IValidationResult> ?? warnings.ToList();
                    if (validationResults.Any(result => result.Severity == Severity.Warning))
                    {
                        var args = new WarningsConfirmationEventArgs(validationResults);
                        OnWarningsConfirmationRaised(args);
                        // Proceed is read back after the handler runs. If the event was not
                        // raised, it keeps whatever value the arguments were built with.
                        proceed = args.Proceed;
                    }

                    if (proceed)
                    {
                        // The trailing true is the only difference from the first call.
                        Context.Reconcile(journalLines, statementDate, out warnings, true);
                    }
                }

            }

            // Also reached when rows exist but none are ticked, because journalLines then holds an
            // empty list.
            if (!journalLines.Any())
            {
                ReconcileEmptyAccount(statementDate);
            }
        }
        /// <summary>
        /// used to mark an account as being reconciled if the user has no
        /// unreconciled transactions, but still wants to set the reconciled
        /// date for close by and any year end purposes
        /// </summary>
        /// <param name="statementDate">statement date they are wanting to
        /// mark the account as reconciled as at</param>
        private void ReconcileEmptyAccount(DateTime statementDate)
        {
            //BCP Testing Bug 71927, account was null exception as Reconcile was the only call
            //to ResetContainer at the time
            if (ReconcileAccountHeader != null &&
                ReconcileAccountHeader.Account != null)
            {
                // The call is skipped when there is no header or no account.
                int accountId = ReconcileAccountHeader.Account.Id;
                Context.ReconcileEmptyAccount(accountId, statementDate);
            }
        }

        /// <summary>
        /// Undoes the reconciliation dated at the account's last reconcile date. For an account
        /// with no such date, null is passed on.
        /// </summary>
        public void UndoReconciliation(UIAccount account)
        {
            // this will undo the last reconciled bank statement
            Context.UndoReconciliation(account.Id, GetLastReconciledDate(account));
        }

        public DateTime? GetLastReconciledDate(UIAccount account)
        {
            if (account == null)
            {
                return null;
            }

            // The date comes from the wrapped business object, not from the header's
            // LastReconciledDate field.
            return account.BusinessObject.LastReconcileDate;
        }

        /// <summary>
        /// This is to query the company preferences setting for changeable transactions.
        /// This property means changes allowed and hence API will trigger a warning and allow changes to the transaction.
        /// </summary>
        public bool ChangeableTransactions 
        {
            // False when there are no company preferences. TransactionsCantBeChanged below is
            // false in that case too, so the two are not exact opposites when preferences are
            // missing.
            get { return (CompanyPreferences != null && CompanyPreferences.ChangeableTransactions); }        
        }
        
        /// <summary>
        /// This is opposite of the above.
        /// </summary>
        public bool TransactionsCantBeChanged
        {
            get { return (CompanyPreferences != null && !CompanyPreferences.ChangeableTransactions); }        
        }
        
        

        #region Events

        public delegate void ReconcileWarningsConfirmationDelegate(WarningsConfirmationEventArgs wcea);
        public event ReconcileWarningsConfirmationDelegate OnWarningsConfirmation;

        private void OnWarningsConfirmationRaised(WarningsConfirmationEventArgs wcea)
        {
            // Not raised when the list is empty or when the first warning is the
            // pay/employee/inventory time-limit code. In those cases Proceed is left as it was.
            // Only the first warning's code is checked.
            if (wcea.Warnings.Any() && (int)wcea.Warnings.FirstOrDefault().Code != (int)WarningType.CannotModifyPayEmpInvTransExceedingTime)
            {
                if (OnWarningsConfirmation != null) OnWarningsConfirmation(wcea);
            }
        }
        #endregion

        protected override void Cleanup()
        {
            // Subscribers are dropped before base cleanup so the view's handlers no longer receive
            // the event.
            OnWarningsConfirmation = null;
            base.Cleanup();
        }


        /// <summary>
        /// A row is editable only when it has a business object and a non-zero business event id,
        /// and was not created by a purge screen. It must also be editable or deletable according
        /// to its business object.
        /// </summary>
        public bool IsBusinessEventEditable(UIReconcileTransactionJournalLineSummary item)
        {
            // BUG 101144, check if the item has existing business event id and there is no business view table
            if (item == null ||
                item.BusinessObject == null ||
                item.JournalParentBusinessEventId.GetValueOrDefault(0) == 0)
            {
                return false;
            }

            // BUG 105000 While the purge winows is opened the banking window is shown also. Make all the journal lines not editable.
            if (item.BusinessObject.CreatedByScreen != null && item.BusinessObject.CreatedByScreen.Value.IsPurgeTransaction())
            {
                return false;
            }

            return (item.BusinessObject.IsEditable ||
                    item.BusinessObject.IsDeletable);
        }

        #region Bank feeds

        public string ManageBankFeedsUrl(string action, string onlineAction)
        {
            // A link is built only when the licence has a serial number that is not blank and a
            // data file guid; otherwise an empty string is returned.
            if (!((Context.CompanyLicence.SerialNumber == string.Empty) ||
                (string.IsNullOrWhiteSpace(Context.CompanyLicence.SerialNumber)) ||
                (Context.CompanyLicence.DataFileGuid == null)))
            {
                // An online data file gets a web-app address built from the app setting's base
                // address, the compliance region, the data file guid and onlineAction. The default
                // base address is used when the setting is absent.
                if (Context.IsOnlineFile)
                {
                    string appDomain = ConfigurationHelper.GetAppSettingStatic<string>("ValnevikAppUrl",
                            "https://app.example/");

                    return string.Format("{0}#/{1}/{2}/bankFeeds?action={3}",
                            appDomain,
                            Context.ComplianceRegion,
                            Context.CompanyLicence.DataFileGuid,
                            onlineAction);
                }
                else
                {
                    // A desktop file fills the format from the bank-feed settings with the serial
                    // number, the data file guid and action, in that order.
                    return string.Format(BankFeedsSettings.Default.ManageBankFeedsUrl,
                                        Context.CompanyLicence.SerialNumber,
                                        Context.CompanyLicence.DataFileGuid,
                                        action);
                }
            }
            return string.Empty;
        }
        #endregion

        #region IOnlineBackupRestoreEnabled

        //BUG113657 - Fx has a singleton that does not support injection. So creating one and using it.
        public bool IsOnlineBackupRestoreEnabled()
        {
            // Created lazily when the parameterless constructor left the helper null; an injected
            // helper is used as it is.
            if(_onlineBackupRestoreHelper == null)
                _onlineBackupRestoreHelper = new OnlineBackupRestoreHelper(Context);

            return _onlineBackupRestoreHelper.IsOnlineBackupRestoreEnabled();
        }

        #endregion


    }
}
