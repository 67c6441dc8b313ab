using System.Collections.Generic;
using System.Linq;

using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Base.Command;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    //
    // Associated with BusinessInsightsScreen and BIAgedReceivablesView
    //

    public class BusinessInsightsAgedReceivableController : 
        BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsAgedReceivableSummary, 
            UIBusinessInsightsAgedReceivableSummary>
    {
        #region Private Fields

        /// <summary>
        /// Changes go through ReceivablesAgingMethodOption so that the data reloads.
        /// </summary>
        private ReceivablesAgingMethod _receivablesAgingMethodOption;
        /// <summary>
        /// Created lazily by ShowReceivablesAnalsisWindowCommand unless one is assigned first.
        /// </summary>
        private IShowReceivablesAnalysisWindowCommand _showReceivablesAnalsisWindowCommand;

        #endregion

        #region Construction

        public BusinessInsightsAgedReceivableController() : base()
        {
            // Loading runs on a background worker, so GetDataObjectList should not touch UI
            // controls.
            LoadDataOnBackgroundWorker = true;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Whether the controller should create and present the aged infomation in a report-mode.</summary>
        /// <remarks>
        /// If set to True, aged values will be created and cast as Days based upon a Today's Date.
        /// That "Today" date may not be the current-date, but may have been SET (user-specified) via the application preferences.
        /// </remarks>
        public bool SummaryAnalysisMode { get; set; }

        /// <summary>
        /// Summary-Mode caption-override for the Current caption. </summary>
        public string label_Owe { get; set; }

        /// <summary>
        /// Summary-Mode caption-override for the Overdues caption. </summary>
        public string label_Overdue { get; set; }

        /// <summary>
        /// Setting the option, even to the same value, calls ResetData(true) so the list is rebuilt
        /// with the new method.
        /// </summary>
        public ReceivablesAgingMethod ReceivablesAgingMethodOption
        {
            get
            {
                return _receivablesAgingMethodOption;
            }
            set
            {
                _receivablesAgingMethodOption = value;
                ResetData(true);
            }
        }

        #endregion

        #region Property Overrides

        /// <summary>
        /// In summary mode Standard aging is used with rows labelled by label_Owe and
        /// label_Overdue, and the selected method and age periods are ignored. Otherwise the
        /// company ageing preferences apply.
        /// </summary>
        protected override IEnumerable<IBusinessInsightsAgedReceivableSummary> GetDataObjectList()
        {
            // The client's "today" date, which may be user-set, is the reference date for ageing.
            var today = DateUtility.TodayForClient();
            if (SummaryAnalysisMode)
            {
                return ObjectService.GetAgedReceivables(ReceivablesAgingMethod.Standard, label_Owe, label_Overdue, today);
            }

            return ObjectService.GetAgedReceivables(
                _receivablesAgingMethodOption,
                CompanyPreferences.UseDailyAgeing,
                CompanyPreferences.DaysInFirstAgePeriod,
                CompanyPreferences.DaysInSecondAgePeriod,
                CompanyPreferences.DaysInThirdAgePeriod,
                CompanyPreferences.IdentifyAgeByMonthNumber,
                today);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the value/data for the TotalOwed section of the
        /// Business Insights Window.
        /// </summary>
        public IEnumerable<IBusinessInsightsAgedReceivableSummary> Own
        {
            get
            {
                // Rows are matched by exact Description against label_Owe, so the label must match
                // the one given to the service in summary mode.
                return this.ConstructUIModelList<IBusinessInsightsAgedReceivableSummary, UIObjectList<UIBusinessInsightsAgedReceivableSummary, IBusinessInsightsAgedReceivableSummary>, UIBusinessInsightsAgedReceivableSummary>(DataList.Where(s => s.Description == label_Owe));
            }
        }

        /// <summary>
        /// Returns the value/data for the Overdue section of the
        /// Business Insights Window.
        /// </summary>
        public IEnumerable<IBusinessInsightsAgedReceivableSummary> Overdue
        {
            get
            {
                // Matched by Description against label_Overdue, with the same requirement as Own.
                return this.ConstructUIModelList<IBusinessInsightsAgedReceivableSummary, UIObjectList<UIBusinessInsightsAgedReceivableSummary, IBusinessInsightsAgedReceivableSummary>, UIBusinessInsightsAgedReceivableSummary>(DataList.Where(s => s.Description == label_Overdue));
            }
        }

        /// <summary>
        /// Returns the value/data for the Critical section of the
        /// Business Insights Window.
        /// </summary>
        public IEnumerable<UIBusinessInsightsAgedReceivableByCustomerSummary> AgedReceivablesByCustomer()
        {
            // Queried from the service on every call with the current aging method and today's
            // client date, bypassing DataList.
            return this.ConstructUIModelList<IBusinessInsightsAgedReceivableByCustomerSummary, UIObjectList<UIBusinessInsightsAgedReceivableByCustomerSummary, IBusinessInsightsAgedReceivableByCustomerSummary>, UIBusinessInsightsAgedReceivableByCustomerSummary>(
                    ObjectService.GetAgedReceivablesByCustomer(_receivablesAgingMethodOption, DateUtility.TodayForClient()));
        }

        public void LaunchAgedAnalysis(UIBusinessInsightsAgedReceivableByCustomerSummary agedReceivableByCustomerSummary)
        {
            // A null selection is ignored, so no window opens.
            if (agedReceivableByCustomerSummary == null)
                return;

            ShowReceivablesAnalsisWindowCommand.Execute(agedReceivableByCustomerSummary.CustomerDataRecordId);
        }

        #endregion

        #region Show Receivables Analysis Window

        /// <summary>
        /// The setter allows a different command to be supplied; it must be set before the first
        /// get to take effect.
        /// </summary>
        public IShowReceivablesAnalysisWindowCommand ShowReceivablesAnalsisWindowCommand
        {
            get { return _showReceivablesAnalsisWindowCommand ?? (_showReceivablesAnalsisWindowCommand = new ShowReceivablesAnalysisWindowCommand(Presenter, Context)); }
            set { _showReceivablesAnalsisWindowCommand = value; }
        }

        #endregion
    }
}
