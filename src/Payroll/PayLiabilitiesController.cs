/*
 * Drives the pay-liability payment screen: it loads a container that holds the event and a list of
 * outstanding liability summaries, and turns the summaries into an unfiltered list. From that list
 * it builds a filtered, grouped view for the user to tick, filtering by date, then liability type,
 * then payroll category, and summing amounts per category (per category and card for
 * superannuation). On save, the ticked grouped rows are expanded back to the underlying payment
 * ids, as container rows or as event lines, and the event is inserted or updated. Session-store
 * keys carry the last used dates, bank account, liability type and payment option from one screen
 * to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Huxley.Core.Enumerations;
using Huxley.Core.Helpers;
using Huxley.Interface.AppServices.Report;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Base;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Interface.Core;
using VALNEVIK.Huxley.API.Interface.Services;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.LiveServices.Services;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Cheques;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Utils.Accounts;
using VALNEVIK.Huxley.UI.Controllers.Utils.AllocatedIds;
using VALNEVIK.Huxley.UI.Controllers.Utils.Cards;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Groundhog.XM.CrossLink;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.AllocatedIds;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Core;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.API.Services.Banking;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Utilities;


namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public class PayLiabilitiesController : BaseControllerEvent<IIntPayLiabilityEventService, IPayLiabilityEvent, UIPayLiabilityEvent>
    {
        /// <summary>
        /// Account id last acted on, set from a loaded record or by AccountChanged, and compared
        /// there to tell a real account change from a repeat call.
        /// </summary>
        private int? _currentAccountId;
        /// <summary>
        /// Cache behind EventIdRead; null means the next read recomputes it.
        /// </summary>
        private string _lastEventIdRead;
        /// <summary>
        /// Filled lazily by DefaultElectronicPaymentAccount and set back to null after an insert so
        /// the next read looks it up again.
        /// </summary>
        private UIAccount _defaultElectronicPayment;
        /// <summary>
        /// All liability rows built from the container's summaries, before any filtering; a count
        /// of zero makes the PayLiabilityInformation getter reload from the container.
        /// </summary>
        private IList<UIPayLiabilityInformation> _unfilteredPayLiabilityInformation = new List<UIPayLiabilityInformation>();
        /// <summary>
        /// Payroll category filter; an empty list turns category filtering off rather than
        /// excluding everything.
        /// </summary>
        private IList<int> _payrollCategoryIds = new List<int>();

        public IPayLiabilitiesContext Context
        {
            // When the base context is not already a pay-liabilities context, each read wraps it
            // in a new PayLiabilitiesContext, so the wrapper object is not the same from one read
            // to the next.
            get { return base.Context as IPayLiabilitiesContext ?? new PayLiabilitiesContext(base.Context); }
         }

        public IList<int> PayrollCategoryIds
        {
            // Setting a new list does not refilter; the change takes effect the next time
            // FilterLiabilityInformation runs.
            get { return _payrollCategoryIds; }
            set { _payrollCategoryIds = value; }
        }

        public List<KeyValuePair<AddressNames, string>> GetAddressNamesList()
        {
            // Every AddressNames value is paired with its text for the current product profile.
            // The Remove below works through KeyValuePair value equality, so it matches only when
            // the Unknown text is produced exactly as in this Select.
            var addressNames =
                Enum.GetValues(typeof(AddressNames))
                    .Cast<AddressNames>()
                    .Select(addressName => new KeyValuePair<AddressNames, string>(addressName, addressName.GetLocalisedText(ProductProfile)))
                    .ToList();

            // This is not a real address type
            addressNames.Remove(new KeyValuePair<AddressNames, string>(AddressNames.Unknown, AddressNames.Unknown.GetLocalisedText(ProductProfile)));

            return addressNames;
        }

        public List<KeyValuePair<PayLiabilityType, string>> GetLocalisedLiabilityTypeList()
        {
            // The order is fixed here as Deduction, Expense, Superannuation, Tax, whatever order
            // the enum declares.
            return new List<KeyValuePair<PayLiabilityType, string>>
            {
                new KeyValuePair<PayLiabilityType, string>(PayLiabilityType.Deduction, PayLiabilityType.Deduction.GetLocalisedText(ProductProfile)),
                new KeyValuePair<PayLiabilityType, string>(PayLiabilityType.Expense, PayLiabilityType.Expense.GetLocalisedText(ProductProfile)),
                new KeyValuePair<PayLiabilityType, string>(PayLiabilityType.Superannuation, PayLiabilityType.Superannuation.GetLocalisedText(ProductProfile)),
                new KeyValuePair<PayLiabilityType, string>(PayLiabilityType.Tax, PayLiabilityType.Tax.GetLocalisedText(ProductProfile)),
            };
        }

        private IList<UIPayLiabilityInformation> GetPayLiabilities()
        {
            // Reads the context's current container; each summary is wrapped in a UI model and
            // then copied field by field into a UIPayLiabilityInformation.
            return Context.GetContainerObject().PayLiabilitySummaryList
                .Select(ConstructUIModel<IPayLiabilitySummary,  UIPayLiabilitySummary>)
                .Select(CreatePayLiabilityInformationFromSummary)
                .ToList();
        }

        #region DisplayOnly Properties - Read only view properties used to display controller information for view

        public UIAccount DefaultElectronicPaymentAccount
        {
            get
            {
                if (_defaultElectronicPayment == null)
                {
                    // First throws if the context has no default account setting of the
                    // ElectronicPayment type, so this getter and IsMandatory depend on that
                    // setting existing.
                    var accountId = Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.ElectronicPayment).AccountId;
                    _defaultElectronicPayment = this.GetAccountByID(accountId);
                }

                return _defaultElectronicPayment;
            }
        }

        private string CurrentEventId
        {
            get
            {
                // When no event id has been entered, or it equals the localised auto-increment
                // marker, the computed next id from EventIdRead is used instead.
                if ((DataRecord.EventId == null) ||
                    (string.Equals(Languages.Enum_Transactions_AutoIncrement, DataRecord.EventId, StringComparison.CurrentCultureIgnoreCase)))
                {
                    return EventIdRead;
                }
                return DataRecord.EventId;
            }
        }

        public bool TransactionsCantBeChanged
        {
            // True only when an existing record is being modified and either the company disallows
            // changing transactions or the loaded container is not financially editable; null
            // company preferences give false.
            get { return EntInfo.Mode == EditMode.Modify && CompanyPreferences != null && (!CompanyPreferences.ChangeableTransactions || !LocalIsFinanciallyEditable); }
        }

        #endregion

        #region Convenience Properties - Read only view properties to ease model binding to view

        public bool LocalIsFinanciallyEditable
        {
            get
            {
                // Before a record is loaded, or when there is no container, the record counts as
                // not financially editable.
                if (IsDataRecordLoaded)
                {
                    var container = Context.GetContainerObject();
                    if (container != null)
                    {
                        return container.IsFinanciallyEditable;
                    }
                }

                return false;
            }
        }

        #endregion DisplayOnly Properties

        #region Buisness Logic - Controller logic operations

        public void SetStatementText()
        {
            // Applies only to new records under the Australian GST region. Paying from the default
            // electronic payment account generates AU statement text from the card and an event
            // id, taking the business object's id first and CurrentEventId otherwise; any other
            // account gets empty statement text.
            if (ComplianceRegion == ComplianceRegion.AustralianGst && DataRecord.IsNew)
            {
                if (DataRecord.Account == DefaultElectronicPaymentAccount)
                {
                    if (DataRecord != null)
                    {
                        DataRecord.StatementText = this.GenerateStatementTextAU(DataRecord.CardEntity, DataRecord.BusinessObject.EventId ?? CurrentEventId);
                    }
                }
                else
                {
                    DataRecord.StatementText = "";
                }
            }
        }

        public decimal CheckedLiabilityAmounts
        {
            get
            {
                // Reading PayLiabilityInformation can itself trigger a reload and a refilter.
                var payLiabilities = PayLiabilityInformation;
                if (payLiabilities == null) return decimal.Zero;

                // New records total only ticked rows; in Modify mode every displayed row counts.
                // Example: rows of 100 ticked and 50 unticked give 100 when new and 150 when
                // modifying.
                return (EntInfo.Mode != EditMode.Modify)
                    ? payLiabilities.Where(e => e.Checked).Sum(e => e.Amount)
                    : payLiabilities.Sum(e => e.Amount);
            }
        }

        public void InitialiseFromDate()
        {
            // A date saved in the session always wins; otherwise only an unset (MinValue) date is
            // defaulted, to the first day of the current month in client time.
            var savedFromDate = SessionStore.GetDateTime(StoreKeys.UIPayLiabilitiesFromDate);

            if (savedFromDate.HasValue)
                DataRecord.FromDate = savedFromDate.GetValueOrDefault();
            else if (DataRecord.FromDate == DateTime.MinValue)
                DataRecord.FromDate = DateUtility.GetFirstDayOfThisMonth(DateUtility.NowForClient());
        }

        public void InitialiseToDate()
        {
            // Same rule as InitialiseFromDate: a session value wins, and an unset date defaults to
            // today in client time.
            var savedToDate = SessionStore.GetDateTime(StoreKeys.UIPayLiabilitiesToDate);

            if (savedToDate.HasValue)
                DataRecord.ToDate = savedToDate.GetValueOrDefault();
            else if (DataRecord.ToDate == DateTime.MinValue)
                DataRecord.ToDate = DateUtility.TodayForClient();
        }

        /// <summary>
        /// Filtered and grouped view of the liabilities; null means either not yet computed or that
        /// nothing matched the filters.
        /// </summary>
        private IList<UIPayLiabilityInformation> _payLiabilityInformation;

        public IList<UIPayLiabilityInformation> PayLiabilityInformation {
            get
            {
                // An empty unfiltered list is reloaded from the container, so when there are no
                // summaries the container is queried again on every read.
                if (_unfilteredPayLiabilityInformation.Count == 0)
                {
                    _unfilteredPayLiabilityInformation = GetPayLiabilities();
                    // When modifying a record that has liabilities, the category filter is seeded
                    // with every category present so all of the event's rows show, and the
                    // liability type is taken from the type of the first event line.
                    if (EntInfo.Mode == EditMode.Modify && _unfilteredPayLiabilityInformation.Count() > 0)
                    {
                        foreach (
                            var uiPayLiabilityInformation in
                                _unfilteredPayLiabilityInformation.Where(uiPayLiabilityInformation => !PayrollCategoryIds.Contains(uiPayLiabilityInformation.PayrollCategoryId)))
                        { 
                            // The Contains check keeps each category id in the filter once,
                            // however many rows share it.
                            PayrollCategoryIds.Add(uiPayLiabilityInformation.PayrollCategoryId); 
                        }


                        var firstLine = DataRecord.BusinessObject.Lines.FirstOrDefault();
                        // The LastSelectedLiabilityType setter writes to the session store, so
                        // this choice also becomes the default for later new records; no lines, or
                        // any other line type, falls back to Superannuation.
                        if (firstLine is IPayLiabilityEventDeductionLine)
                            LastSelectedLiabilityType = PayLiabilityType.Deduction;
                        else if (firstLine is IPayLiabilityEventExpenseLine)
                            LastSelectedLiabilityType = PayLiabilityType.Expense;
                        else if (firstLine is IPayLiabilityEventTaxLine)
                            LastSelectedLiabilityType = PayLiabilityType.Tax;
                        else
                            LastSelectedLiabilityType = PayLiabilityType.Superannuation;
                    }

                    FilterLiabilityInformation();
                }

                // Covers the case where the view was cleared but the source list is still
                // populated, so the view is rebuilt without reloading.
                if (_unfilteredPayLiabilityInformation.Count > 0 && _payLiabilityInformation == null)
                {
                    FilterLiabilityInformation();
                }

                // Can still be null when no row passes the filters, because grouping returns null
                // for an empty input.
                return _payLiabilityInformation;
            }
            // Assigning null also clears the unfiltered list, so the following read goes back to
            // the container; OnResetData relies on this.
            private set
            {
                _payLiabilityInformation = value;
                if (_payLiabilityInformation == null)
                {
                    _unfilteredPayLiabilityInformation.Clear();
                }
            }
        }

        private IEnumerable<UIPayLiabilityInformation> FilterLiabilityInformationByDates(IEnumerable<UIPayLiabilityInformation> payLiabilityInformation)
        {
            // Compares date parts only, inclusive at both ends: with FromDate 1 Mar 15:00 and
            // ToDate 31 Mar, an item dated 1 Mar 09:00 passes. Execution is deferred, so the
            // record's dates are read when the result is enumerated.
            return payLiabilityInformation.Where(e => e.DateOccurred.Date >= DataRecord.FromDate.Date && e.DateOccurred.Date <= DataRecord.ToDate.Date);
        }

        private IEnumerable<UIPayLiabilityInformation> FilterLiabilityInformationByLiabilityType(IEnumerable<UIPayLiabilityInformation> payLiabilityInformation)
        {
            // The lambda reads LastSelectedLiabilityType for each element at enumeration time,
            // which may read the session store or the record's lines.
            return payLiabilityInformation.Where(e => e.LiabilityType == LastSelectedLiabilityType);
        }

        private IEnumerable<UIPayLiabilityInformation> FilterLiabilityInformationByPayrollCategories(IEnumerable<UIPayLiabilityInformation> payLiabilityInformation)
        {
            // Whether to filter is decided on the count at call time, but the Contains checks run
            // later, against whatever the list holds when the sequence is enumerated.
            return _payrollCategoryIds.Count == 0 ? payLiabilityInformation : payLiabilityInformation.Where(c => _payrollCategoryIds.Contains(c.PayrollCategoryId));
        }

        private IList<UIPayLiabilityInformation> GroupPayLiabilityInformation(IEnumerable<UIPayLiabilityInformation> payLiabilityInformation)
        {
            // Returns null rather than an empty list so callers can test for nothing to show;
            // Count() enumerates the deferred filter chain once, and the grouping below enumerates
            // it again.
            if (payLiabilityInformation.Count() == 0)
            {
                return null;
            }

            IList<UIPayLiabilityInformation> groupedPayLiabilityInformation;
            // Superannuation groups by category and card, one row per category and employee card;
            // the other types group by category only. Each grouped row sums Amount and takes its
            // id, names, dates and Checked flag from the first item. Example: deduction items in
            // category 7 for 40 and 60 become one row of 100 carrying the first item's id.
            if (LastSelectedLiabilityType == PayLiabilityType.Superannuation)
            {
                groupedPayLiabilityInformation = payLiabilityInformation
                        .GroupBy(r => new { r.PayrollCategoryId, r.CardId})
                        .Select(e => new UIPayLiabilityInformation(e.First().Id,
                                                              e.First().PayrollCategoryName,
                                                              e.First().EmployeeName,
                                                              e.First().SuperannuationFundName,
                                                              e.Sum(g => g.Amount),
                                                              e.First().CardId,
                                                              e.First().PayrollCategoryId,
                                                              e.First().LiabilityType,
                                                              e.First().SuperannuationType,
                                                              e.First().DateOccurred,
                                                              e.First().Checked))
                        .ToList();
            }
            else
            {
                groupedPayLiabilityInformation = payLiabilityInformation
                        .GroupBy(r => r.PayrollCategoryId)
                        .Select(e => new UIPayLiabilityInformation(e.First().Id,
                                                              e.First().PayrollCategoryName,
                                                              e.First().EmployeeName,
                                                              e.First().SuperannuationFundName,
                                                              e.Sum(g => g.Amount),
                                                              e.First().CardId,
                                                              e.First().PayrollCategoryId,
                                                              e.First().LiabilityType,
                                                              e.First().SuperannuationType,
                                                              e.First().DateOccurred,
                                                              e.First().Checked))
                        .ToList();
            }
            return groupedPayLiabilityInformation;
        }

        /// <summary>
        /// New records are filtered by date; in other modes every date is kept. The result is
        /// assigned through the property setter, so when nothing matches the null result also
        /// clears the unfiltered source list.
        /// </summary>
        public void FilterLiabilityInformation()
        {
            var dateFilteredPayLiabilities = EntInfo.Mode != EditMode.New ? _unfilteredPayLiabilityInformation : FilterLiabilityInformationByDates(_unfilteredPayLiabilityInformation);
            var typeFilteredPayLiabilities = FilterLiabilityInformationByLiabilityType(dateFilteredPayLiabilities);
            var categoryFilteredPayLiabilities = FilterLiabilityInformationByPayrollCategories(typeFilteredPayLiabilities);
            PayLiabilityInformation = GroupPayLiabilityInformation(categoryFilteredPayLiabilities);
        }

        private static UIPayLiabilityInformation CreatePayLiabilityInformationFromSummary(UIPayLiabilitySummary payLiabilitySummary)
        {
            // The constructor takes its arguments positionally, and the grouping code passes them
            // in this same order, so any change to the parameter order must be made in both
            // places.
            return new UIPayLiabilityInformation(
                payLiabilitySummary.Id, 
                payLiabilitySummary.PayrollCategoryName, 
                payLiabilitySummary.EmployeeName, 
                payLiabilitySummary.SuperannuationFundName, 
                payLiabilitySummary.Amount,
                payLiabilitySummary.CardId, 
                payLiabilitySummary.PayrollCategoryId, 
                payLiabilitySummary.LiabilityType, 
                payLiabilitySummary.SuperannuationType, 
                payLiabilitySummary.DateOccurred, 
                payLiabilitySummary.Checked);
        }

        
        public override IPayLiabilityEvent GetNewItem()
        {
            // Throws NoRecordsFound when the context yields no container or no event. Business
            // rules are injected before the summaries are read, and an empty summary list leaves
            // the previous unfiltered list in place.
            var container = Context.GetNewContainerObject();

            if (container == null || container.PayLiabilityEvent == null)
                throw new HuxleyUIException(UIExceptionCode.NoRecordsFound);

            Context.InjectBusinessRules(container);
            if (container.PayLiabilitySummaryList.Count > 0)
            {
                _unfilteredPayLiabilityInformation = container.PayLiabilitySummaryList
                    .Select(payLiability => CreatePayLiabilityInformationFromSummary(ConstructUIModel<IPayLiabilitySummary, UIPayLiabilitySummary>(payLiability)))
                    .ToList();
            }

            return container.PayLiabilityEvent;
        }

        public override IPayLiabilityEvent GetDataObject()
        {
            // A missing id yields no object; in reversal mode the reversal container for that id
            // is loaded instead of the ordinary one, and the summaries are handled as in
            // GetNewItem.
            if (EntInfo.Id == null) return null;

            var container = (InReversalMode)
                                ? Context.GetReversalContainerObjectById(Convert.ToInt32(EntInfo.Id))
                                : Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));

            if (container == null || container.PayLiabilityEvent == null)
                throw new HuxleyUIException(UIExceptionCode.NoRecordsFound);

            Context.InjectBusinessRules(container);
            if (container.PayLiabilitySummaryList.Count > 0)
            {
                _unfilteredPayLiabilityInformation = container.PayLiabilitySummaryList
                    .Select(payLiability => CreatePayLiabilityInformationFromSummary(ConstructUIModel<IPayLiabilitySummary, UIPayLiabilitySummary>(payLiability)))
                    .ToList();
            }

            return container.PayLiabilityEvent;
        }

        protected override void OnAfterDataRecordCreated(UIPayLiabilityEvent dataRecord)
        {
            // New records take the cheque-printed flag from user preferences, the date and bank
            // account from the last save in this session (today if no date is stored), and the
            // default memo text.
            base.OnAfterDataRecordCreated(dataRecord);

            DataRecord.ChequeAlreadyPrinted = UserPreferences.DefaultChequeAlreadyPrinted;

            DataRecord.DateOccurred = SessionStore.GetDateTime(StoreKeys.UIPayLiabilitiesDateOccurred, DateUtility.TodayForClient());
            DataRecord.Memo = Languages.PayLiabilities_DefaultMemoTxt;
            DataRecord.BusinessObject.AccountId = SessionStore.GetInt(StoreKeys.UIPayLiabilitiesBankAccount);
          
        }

        protected override void OnAfterDataRecordLoaded(UIPayLiabilityEvent dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            if (dataRecord.Account != null)
            {
                // Recording the loaded account means a later AccountChanged with the same account
                // does not reset the event id.
                _currentAccountId = dataRecord.Account.Id;
            }

            if (dataRecord.BusinessObject.CardId.HasValue)
            {
                // The card entity comes from the current container, and is injected only when the
                // event has a card id and the container supplies an entity.
                var container = Context.GetContainerObject();
                if (container.CardEntity != null)
                {
                    dataRecord.InjectCardEntity(new UICard(container.CardEntity));
                }
            }
        }

        protected override void OnAfterLoadReversal(UIPayLiabilityEvent original)
        {
            base.OnAfterLoadReversal(original);

            // Clearing the id makes CurrentEventId fall back to EventIdRead, which in reversal
            // mode supplies a reversal event id.
            DataRecord.EventId = null;
            DataRecord.Memo = string.Format(Languages.Transaction_ReversalMemoText, original.EventId, original.DateOccurred.GetFormattedDateShort(Context.Culture));

            // Both lists are marked, because grouped rows are separate objects built from the
            // unfiltered ones and do not share their flags.
            foreach (var payLiab in _unfilteredPayLiabilityInformation)
                payLiab.Reversal = true;

            if (_payLiabilityInformation != null)
            {

                foreach (var payLiability in _payLiabilityInformation)

                    payLiability.Reversal = true;
                
            }
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            // The container is filled only when it is a pay-liabilities container, has no event
            // yet and the record can be saved; otherwise the base handling is all that runs.
            var payLiabilitiesContainer = container as IPayLiabilitiesContainer;
            if (payLiabilitiesContainer == null)
                return;

            if (payLiabilitiesContainer.PayLiabilityEvent != null)
                return;

            if (!DataRecord.CanPerformSave)
                return;

            payLiabilitiesContainer.PayLiabilityEvent = DataRecord.BusinessObject;

            // Container rows are built only for new, non-reversal records; local validation
            // results are then appended to the shared results list.
            if (DataRecord.IsNew && !InReversalMode)
            {
                AddLinesToContainer(payLiabilitiesContainer);
            }
            var validateLocal = DataRecord as IUIValidatableLocal;
            if (validateLocal != null)
                results.AddRange(validateLocal.ValidationResultsLocal());
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();

            // Keeps the id from the successful processing step so GetFormReturnValue can report it
            // even if the record's own id is not set.
            _lastPayLiabilitiesId = Context.UpdatedId;
            DataRecord.ResetIsDirty();
        }

       

        private int? _lastPayLiabilitiesId;

        public int? GetFormReturnValue()
        {
            // Prefers the id saved after the last successful processing step and falls back to the
            // record's id.
            return _lastPayLiabilitiesId ?? DataRecord.Id;
        }
        #endregion Buisness Logic

        #region Generalised Controller Properties

        public bool ElectronicPaymentOptionLastSelected
        {
            get
            {
                // A value missing from the session is stored as false and returned, so later reads
                // find it.
                var lastSelected = SessionStore.GetBoolean(StoreKeys.UIPayLiabilitiesElectronicPaymentOptionLastSelected);
                if (lastSelected == null)
                {
                    SessionStore.SetBoolean(StoreKeys.UIPayLiabilitiesElectronicPaymentOptionLastSelected, false);
                    lastSelected = false;
                }

                return lastSelected.Value;
            }
            set { SessionStore.SetBoolean(StoreKeys.UIPayLiabilitiesElectronicPaymentOptionLastSelected, value); }
        }

        public PayLiabilityType LastSelectedLiabilityType
        {
            get
            {
                // While an existing record with lines is being modified the type comes from the
                // lines, and the setter changes only the session value, not what this getter
                // returns. Otherwise a missing session value is stored as Deduction.
                if (EntInfo.Mode == EditMode.Modify && DataRecord.HasLines)
                    return DataRecord.LinesType;

                var lastSelected = SessionStore.GetInt(StoreKeys.UIPayLiabilitiesLastSelectedLiabilityType);
                if (lastSelected == null)
                {
                    SessionStore.SetInt(StoreKeys.UIPayLiabilitiesLastSelectedLiabilityType, (int)PayLiabilityType.Deduction);
                    lastSelected = (int)PayLiabilityType.Deduction;
                }

                return (PayLiabilityType)lastSelected.Value;
            }
            set { SessionStore.SetInt(StoreKeys.UIPayLiabilitiesLastSelectedLiabilityType, (int)value); }
        }

        public bool CanReverse
        {
            get
            {
                // Reversal is offered only for an existing record that is not already being
                // reversed, and only when the company disallows changing transactions.
                return EntInfo.Mode == EditMode.Modify
                       && ! InReversalMode
                       && ! CompanyPreferences.ChangeableTransactions;
            }
        }

        public string EventIdRead
        {
            get
            {
                // Cached until set or cleared by AccountChanged. Reversal mode takes the
                // container's next id once a record is loaded, else asks the service for the next
                // reversal id. Otherwise the container's next id is used only when its balance
                // belongs to the chosen account, else the service is asked for that account. With
                // no account the value stays null and is recomputed on the next read.
                if (_lastEventIdRead == null)
                {
                    if (this.InReversalMode)
                    {
                        if (IsDataRecordLoaded)
                        {
                            var container = Context.GetContainerObject();
                            if (container != null)
                            {
                                _lastEventIdRead = container.NextEventId;
                            }
                        }
                        else
                        {
                            _lastEventIdRead = ObjectService.GetNextReversalEventId();
                        }
                    }
                    else if (DataRecord.Account != null)
                    {
                        var container = Context.GetContainerObject();
                        if ((container != null) && (container.AccountBalance != null) &&
                            (container.AccountBalance.AccountId == DataRecord.Account.Id))
                        {
                            _lastEventIdRead = container.NextEventId;
                        }
                        else
                        {
                            _lastEventIdRead = ObjectService.GetNextEventId(DataRecord.Account.Id);
                        }
                    }
                }

                return _lastEventIdRead;
            }
            set { _lastEventIdRead = value; }
        }

        public void AccountChanged()
        {
            // The event id is reset and account properties are reloaded only on the first call or
            // when the account actually changes. Nothing is done while Account is null.
            if (DataRecord.Account != null
                && (!_currentAccountId.HasValue || DataRecord.Account.Id != _currentAccountId))
            {
                // Only a new record loses its entered event id; an existing record keeps its own.
                if(DataRecord.IsNew)
                {
                    DataRecord.EventId = null;
                }
                // Clearing the cache makes the next EventIdRead read fetch the next id for the new
                // account.
                _lastEventIdRead = null;

                _currentAccountId = DataRecord.Account.Id;

                // The context is asked to load the settings for the newly chosen account id.
                Context.SetupAccountPropertiesById(_currentAccountId.Value);
                
                
            }
        }

        public bool IsMandatory
        {
            // True when the payment account is the default electronic payment account; reading
            // that default throws if the ElectronicPayment setting is missing.
            get { return DataRecord != null && DataRecord.Account != null && DefaultElectronicPaymentAccount != null && 
                DataRecord.Account.Id  == DefaultElectronicPaymentAccount.Id; }
        }
        #endregion

        #region Lines 
     
        /// <summary>
        /// Creates a row in the container's row list for each selected pay liability
        /// </summary>
        public void AddLinesToContainer(IPayLiabilitiesContainer container)
        {
            // Existing event lines are cleared first. The deferred filter chain below always
            // applies the date filter, whatever the mode, and is enumerated once for each ticked
            // row.
            RemoveLinesFromEvent();
            var dateFilteredPayLiabilities = FilterLiabilityInformationByDates(_unfilteredPayLiabilityInformation);
            var typeFilteredPayLiabilities = FilterLiabilityInformationByLiabilityType(dateFilteredPayLiabilities);
            var categoryFilteredPayLiabilities = FilterLiabilityInformationByPayrollCategories(typeFilteredPayLiabilities);
            

            // Reading the property may reload and refilter; a null view returns before the row
            // list or the filter-date properties are touched.
            if (PayLiabilityInformation == null)
            {
                return;
            }

            var selectedPayLiabilityInformation = PayLiabilityInformation.Where(e => e.Checked);

            // An existing row list is emptied and reused; otherwise a new list is created.
            if(container.RowList == null)
                container.RowList = new List<PayLiabilitiesContainerRow>();
            else
                container.RowList.Clear();

            foreach (var line in selectedPayLiabilityInformation)
            {
                var theLine = line;
                // Each ticked grouped row is expanded back into the ids of every underlying item
                // with its category, and for superannuation also its card. Example: a deduction
                // row for category 7 grouped from items 11 and 12 gives a container row listing
                // ids 11 and 12.
                var eventsLine =
                    line.LiabilityType == PayLiabilityType.Superannuation
                        ? categoryFilteredPayLiabilities.Where(e => e.PayrollCategoryId == theLine.PayrollCategoryId && e.CardId == theLine.CardId)
                        : categoryFilteredPayLiabilities.Where(e => e.PayrollCategoryId == theLine.PayrollCategoryId);
                var payLiabilityRow = new PayLiabilitiesContainerRow();
                payLiabilityRow.ListOfEmployeePaymentsId = new List<int>();
                
                eventsLine.ToList().ForEach(x => payLiabilityRow.ListOfEmployeePaymentsId.Add(x.Id));
                payLiabilityRow.CardId = line.CardId;
                payLiabilityRow.LiabilityType = line.LiabilityType;


                // Only superannuation rows carry a superannuation type; the other rows leave it at
                // its default.
                if (payLiabilityRow.LiabilityType == PayLiabilityType.Superannuation)
                    payLiabilityRow.SuperannuationType = line.SuperannuationType;

                payLiabilityRow.PayrollCategoryId = line.PayrollCategoryId;

                container.RowList.Add(payLiabilityRow);
            }

            // The date range is stored on the business object's properties, replacing any earlier
            // value under each key.
            if (DataRecord.BusinessObject.Properties.ContainsKey("FilterDateFrom"))
            {
                DataRecord.BusinessObject.Properties["FilterDateFrom"] = new PropertyObject(DataRecord.FromDate);
            }
            else
            {
                DataRecord.BusinessObject.Properties.Add("FilterDateFrom", new PropertyObject(DataRecord.FromDate));
            }

            if (DataRecord.BusinessObject.Properties.ContainsKey("FilterDateTo"))
            {
                DataRecord.BusinessObject.Properties["FilterDateTo"] = new PropertyObject(DataRecord.ToDate); ;
            }
            else
            {
                DataRecord.BusinessObject.Properties.Add("FilterDateTo", new PropertyObject(DataRecord.ToDate));
            }

        }
        /// <summary>
        /// This method has to create new lines in IPayLiabilityEventLineBase list in the event
        /// </summary>
        public void AddLinesToEvent()
        {
            // Clears the event's lines and then builds the same deferred filter chain as
            // AddLinesToContainer, with the date filter always applied.
            RemoveLinesFromEvent();
            var dateFilteredPayLiabilities = FilterLiabilityInformationByDates(_unfilteredPayLiabilityInformation);
            var typeFilteredPayLiabilities = FilterLiabilityInformationByLiabilityType(dateFilteredPayLiabilities);
            var categoryFilteredPayLiabilities = FilterLiabilityInformationByPayrollCategories(typeFilteredPayLiabilities);
           
            
            // A null view means nothing can be ticked; no lines or filter-date properties are
            // written.
            if (PayLiabilityInformation == null)
            {
                return;
            }

            var selectedPayLiabilityInformation = PayLiabilityInformation.Where(e => e.Checked);

            foreach (var line in selectedPayLiabilityInformation)
            {
                // A new employee payment service is created for each ticked row.
                var employeePaymentService = Context.CreateService<IIntEmployeePaymentEventService>(false);
                var theLine = line;
                var eventsLine =
                    line.LiabilityType == PayLiabilityType.Superannuation
                        ? categoryFilteredPayLiabilities.Where(e => e.PayrollCategoryId == theLine.PayrollCategoryId && e.CardId == theLine.CardId)
                        : categoryFilteredPayLiabilities.Where(e => e.PayrollCategoryId == theLine.PayrollCategoryId);

                //Get the events from db
                IList<IEmployeePaymentEvent> listOfEmployeePaymentEvents = new List<IEmployeePaymentEvent>();
                foreach (var uiEvent in eventsLine)
                {
                    // Ids the service cannot find are skipped, and an event already in the list is
                    // not added again, using the events' own equality.
                    var payEvent = employeePaymentService.GetItemById(uiEvent.Id);
                    if (payEvent != null)
                    {
                        if (!listOfEmployeePaymentEvents.Any() ||
                            (listOfEmployeePaymentEvents.Any() && !listOfEmployeePaymentEvents.Contains(payEvent)))
                        {
                            listOfEmployeePaymentEvents.Add(payEvent);
                        }
                    }

                }
                
                // Add the new line
                AddLine(listOfEmployeePaymentEvents, line);
            }

            // Records the date range used to pick the payments on the event, overwriting earlier
            // values.
            if (DataRecord.BusinessObject.Properties.ContainsKey("FilterDateFrom"))
            {
                DataRecord.BusinessObject.Properties["FilterDateFrom"] = new PropertyObject(DataRecord.FromDate);
            }
            else
            {
                DataRecord.BusinessObject.Properties.Add("FilterDateFrom", new PropertyObject(DataRecord.FromDate));
            }

            if (DataRecord.BusinessObject.Properties.ContainsKey("FilterDateTo"))
            {
                DataRecord.BusinessObject.Properties["FilterDateTo"] = new PropertyObject(DataRecord.ToDate); ;
            }
            else
            {
                DataRecord.BusinessObject.Properties.Add("FilterDateTo", new PropertyObject(DataRecord.ToDate));
            }

        }

        private void AddLine(ICollection<IEmployeePaymentEvent> listOfEmployeePayments, UIPayLiabilityInformation line)
        {
            // No line is added when no payment events were found; liability types without a case
            // below also add nothing.
            if (listOfEmployeePayments.Count() <= 0)
                return;

            switch (line.LiabilityType)
            {
                case PayLiabilityType.Deduction:
                    var deductionLine = ObjectService.GetNewDeductionLine(listOfEmployeePayments, line.PayrollCategoryId);
                    DataRecord.BusinessObject.Lines.Add(deductionLine);
                    break;
                case PayLiabilityType.Expense:
                    var expenseLine = ObjectService.GetNewExpenseLine(listOfEmployeePayments, line.PayrollCategoryId);
                    DataRecord.BusinessObject.Lines.Add(expenseLine);
                    break;
                case PayLiabilityType.Superannuation:
                    AddSuperannuationLine(listOfEmployeePayments, line.PayrollCategoryId, line.CardId, line.SuperannuationType);
                    break;
                case PayLiabilityType.Tax:
                    var taxLine = ObjectService.GetNewTaxLine(listOfEmployeePayments, line.PayrollCategoryId);
                    DataRecord.BusinessObject.Lines.Add(taxLine);
                    break;
            }
        }
        /// <summary>
        /// Superannuation lines are keyed by card as well as category, and the line type follows
        /// the superannuation type; other superannuation types add no line.
        /// </summary>
        private void AddSuperannuationLine(IEnumerable<IEmployeePaymentEvent> listOfEmployeePayments , int payrollCategoryId, int cardId, SuperannuationType superannuationType)
        {
            switch (superannuationType)
            {
                case SuperannuationType.DeductionAfterTax:
                    var afterTaxLine = ObjectService.GetNewSuperannuationDeductionAfterTaxLine(listOfEmployeePayments, payrollCategoryId, cardId);
                    DataRecord.BusinessObject.Lines.Add(afterTaxLine);
                    break;
                case SuperannuationType.DeductionBeforeTax:
                    var beforeTaxLine = ObjectService.GetNewSuperannuationDeductionBeforeTaxLine(listOfEmployeePayments, payrollCategoryId, cardId);
                    DataRecord.BusinessObject.Lines.Add(beforeTaxLine);
                    break;
                case SuperannuationType.Expense:
                    var expenseLine = ObjectService.GetNewSuperannuationExpenseLine(listOfEmployeePayments, payrollCategoryId, cardId);
                    DataRecord.BusinessObject.Lines.Add(expenseLine);
                    break;
            }
        }

        public void RemoveLinesFromEvent()
        {
            // Used before rebuilding lines so repeated calls do not add lines twice.
            DataRecord.BusinessObject.Lines.Clear();
        }
        #endregion Lines

       #region Overrides

       #region Private methods
        /// <summary>
        /// Creates a new IPayLiabilityEvent in the database
        /// </summary>
        private void InsertEvent()
        {
        // The inserted object replaces the record's business object; its account (0 when unset)
        // and date become the session defaults for the next record, and the cached default
        // electronic payment account is cleared.
        var newPayLiabilityEvent = ObjectService.InsertItem(DataRecord.BusinessObject);           
        DataRecord.InjectBusinessObject(newPayLiabilityEvent);

        SessionStore.SetInt(StoreKeys.UIPayLiabilitiesBankAccount, DataRecord.BusinessObject.AccountId.GetValueOrDefault());
        SessionStore.SetDateTime(StoreKeys.UIPayLiabilitiesDateOccurred, DataRecord.BusinessObject.DateOccurred);
        _defaultElectronicPayment = null;
        }

       public int IsLinesToEventDeleted(out int totalEventLines)
       {
           // Gathers the same underlying payment ids that AddLinesToContainer would use, with the
           // date filter always applied.
           var dateFilteredPayLiabilities = FilterLiabilityInformationByDates(_unfilteredPayLiabilityInformation);
           var typeFilteredPayLiabilities = FilterLiabilityInformationByLiabilityType(dateFilteredPayLiabilities);
           var categoryFilteredPayLiabilities = FilterLiabilityInformationByPayrollCategories(typeFilteredPayLiabilities);
           
           if (PayLiabilityInformation == null)
           {
               // With no view there is nothing to check, so both the total and the result are
               // zero.
               totalEventLines = 0;
               return 0;
           }

           var selectedPayLiabilityInformation = PayLiabilityInformation.Where(e => e.Checked);
           IList<int> listOfEmployeePayments = new List<int>();
           foreach (var line in selectedPayLiabilityInformation)
           {
               var theLine = line;
               var eventsLine =
                   line.LiabilityType == PayLiabilityType.Superannuation
                       ? categoryFilteredPayLiabilities.Where(e => e.PayrollCategoryId == theLine.PayrollCategoryId && e.CardId == theLine.CardId)
                       : categoryFilteredPayLiabilities.Where(e => e.PayrollCategoryId == theLine.PayrollCategoryId);
               eventsLine.ToList().ForEach(x => listOfEmployeePayments.Add(x.Id)); 
           }

           // The total counts every gathered id; the returned number comes from the context's
           // check of those ids.
           totalEventLines = listOfEmployeePayments.Count;
           return Context.IsLinesToEventDeleted(listOfEmployeePayments);

       }
       #endregion

       protected override object SaveChangesPerformSave(object objectToSave)
        {
            // A reversal is inserted as loaded, without rebuilding lines from the current
            // selection.
            if (InReversalMode)
            {
                InsertEvent();
                return DataRecord;
            }

            if (DataRecord.IsNew)
            {
                // A new record gets its lines built from the ticked rows before it is inserted.
                AddLinesToEvent();
                InsertEvent();
            }

            // IsNew is read again here after InsertEvent has injected the inserted object, so
            // whether an update follows depends on that object.
            if (!DataRecord.IsNew)
            {
                
                    ObjectService.UpdateItem(DataRecord.BusinessObject);
                
            }

            return DataRecord;
        }


        protected override void OnResetData(bool repopulateOnly)
       {
		      // Clearing the list and then assigning null also clears the unfiltered list through
		      // the setter, so the next read reloads from the container.
		      if (PayLiabilityInformation != null)
            {
                PayLiabilityInformation.Clear();
                PayLiabilityInformation = null;
            }
           base.OnResetData(repopulateOnly);
       }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
              // After saving a new record, its date and filter range are kept in the session,
              // where OnAfterDataRecordCreated and the Initialise methods read them for the next
              // new record.
              if (EntInfo.Mode == EditMode.New)
              {
                  SessionStore.SetDateTime(StoreKeys.UIPayLiabilitiesDateOccurred, DataRecord.DateOccurred);
                  SessionStore.SetDateTime(StoreKeys.UIPayLiabilitiesToDate, DataRecord.ToDate);
                  SessionStore.SetDateTime(StoreKeys.UIPayLiabilitiesFromDate, DataRecord.FromDate);
              }
              // The record is refreshed from the event held by the container before base handling
              // runs.
              if (Context != null && Context.GetContainerObject() != null)
              {
                  DataRecord.InjectBusinessObject(Context.GetContainerObject().PayLiabilityEvent);
              }
              base.SaveChangesOnAfterSaveSuccess();
        }
       #endregion Overrides

        public IAccountBalance AccountCurrentBalance
        {
            get
            {
                // Null before a record is loaded or when the container has no balance.
                if (IsDataRecordLoaded)
                {
                    var container = Context.GetContainerObject();
                    if ((container != null) && (container.AccountBalance != null))
                    {
                        return container.AccountBalance;
                    }

                }

                return null;
            }
        }

        #region Cheque Printing Methods
        private FormTemplateDefinition GetPrintChequeTemplateDefinition(IFormsFactory formsFactory)
        {
            // When the user property names a custom cheque template, the template with that name
            // is used, and null results if none matches; otherwise the first cheque template is
            // used.
            var formTemplateDefinition = formsFactory.GetFormTemplateDefinitions(FormCategories.Cheque);
            var formName = "";
            var userPropertyService = Context.CreateService<IUserPropertyService>(false);
            var userProperty = (IUserPropertyString) userPropertyService.GetPropertyByName("BankingPrintChequeCustomFormTemplate");
            if (userProperty != null) formName = userProperty.Value;

            return !string.IsNullOrEmpty(formName)
                       ? formTemplateDefinition.FirstOrDefault(t => t.FormTemplateName == formName)
                       : formTemplateDefinition.FirstOrDefault();
        }

        private IEnumerable<FormPrintingParams> GetPrintChequeParameter(int recordId)
        {
            // One copy in the standard layout for the record's bank account; this needs
            // DataRecord.Account to be set.
            var  parameters = new List<FormPrintingParams>
                                   {
                                       new FormChequeParams
                                           {
                                               RecordId=recordId,
                                               NoOfCopies = 1,
                                               AccountId = DataRecord.Account.Id,
                                               Layout = ChequeLayout.Standard
                                           }
                                   };
            return parameters;
        }

        public void PrintCheque()
        {
            // Uses the record's own id, or the last updated id when the record has none; without a
            // positive id nothing is printed.
            var recordId = DataRecord.Id > 0 ? DataRecord.Id : Context.UpdatedId.GetValueOrDefault();
            if (recordId <= 0) return;

            var formsFactory = Huxley.RF.Framework.RFFactory.GetFormsFactory() ;
            var formTemplateDefinition = GetPrintChequeTemplateDefinition(formsFactory);
            var parameters = GetPrintChequeParameter(recordId);

            // Print the cheque form
            formsFactory.PrintForms(formTemplateDefinition, parameters);
        }
        #endregion Cheque Printing Methods

        #region Called from management



        /// <summary>
        /// Cached caller form; while Unknown the parameters are checked again on each call.
        /// </summary>
        private CallingForm _isCalledFrom = CallingForm.Unknown;

        public bool IsCalledFrom(CallingForm formToCheck)
        {
            // The form counts as called from MatchTransactions only when at least two parameters
            // are passed, the first a bank feed statement line and the second an account; anything
            // else stays Unknown.
            if (_isCalledFrom == CallingForm.Unknown)
            {
                _isCalledFrom = CallingForm.Unknown;

                if (EntInfo.Parameters != null)
                {

                    if (EntInfo.Parameters.Length >= 2)
                    {
                        if (EntInfo.Parameters[0] is UIBankFeedStatementLine)
                        {
                            if (EntInfo.Parameters[1] is UIAccount)
                            {
                                _isCalledFrom = CallingForm.MatchTransactions;
                            }
                        }


                    }
                }
            }

            return _isCalledFrom == formToCheck;
        }
        #endregion


    }
}
