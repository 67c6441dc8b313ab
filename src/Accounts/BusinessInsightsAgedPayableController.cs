using System.Collections.Generic;
using System.Linq;

using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.Data;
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
    // Associated with BusinessInsightsScreen and BIAgedPayablesView
    //

    public class BusinessInsightsAgedPayableController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsAgedPayableSummary, UIBusinessInsightsAgedPayableSummary>
    {
        #region Private Fields

        /// <summary>
        /// Changes go through PayablesAgingMethodOption so that the data reloads.
        /// </summary>
        private PayablesAgingMethod _payablesAgingMethodOption;
        /// <summary>
        /// Created lazily by ShowPayableAnalysisWindowCommand unless one is assigned first.
        /// </summary>
        private IShowPayableAnalysisWindowCommand _showPayableAnalysisWindowCommand;

        #endregion

        #region Construction

        public BusinessInsightsAgedPayableController()
            : base()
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
        public string label_IOwe { get; set; }
        
        /// <summary>
        /// Summary-Mode caption-override for the Overdues caption. </summary>
        public string label_IOverdue { get; set; }

        /// <summary>
        /// Setting the option, even to the same value, calls ResetData(true) so the list is rebuilt
        /// with the new method.
        /// </summary>
        public PayablesAgingMethod PayablesAgingMethodOption
        {
            get
            {
                return _payablesAgingMethodOption;
            }
            set
            {
                _payablesAgingMethodOption = value;
                ResetData(true);
            }
        }

        #endregion

        #region Property Overrides

        /// <summary>
        /// In summary mode the selected aging method and company age periods are ignored: Standard
        /// aging is used, with rows labelled by label_IOwe and label_IOverdue. Otherwise the
        /// selected method is combined with the company ageing preferences.
        /// </summary>
        protected override IEnumerable<IBusinessInsightsAgedPayableSummary> GetDataObjectList()
        {
            // The client's "today" date, which may be user-set, is the reference date for all
            // ageing.
            var today = DateUtility.TodayForClient();
            if (SummaryAnalysisMode)
            {
                return ObjectService.GetAgedPayables(PayablesAgingMethod.Standard, label_IOwe, label_IOverdue, today);
            }

            return ObjectService.GetAgedPayables(
                _payablesAgingMethodOption,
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
        public IEnumerable<IBusinessInsightsAgedPayableSummary> IOwn
        {
            get
            {
                // Rows are matched by exact Description against label_IOwe, so the label must
                // equal what was passed to the service in summary mode; otherwise this is empty.
                return this.ConstructUIModelList<IBusinessInsightsAgedPayableSummary, UIObjectList<UIBusinessInsightsAgedPayableSummary, IBusinessInsightsAgedPayableSummary>, UIBusinessInsightsAgedPayableSummary>(DataList.Where(s => s.Description == label_IOwe));
            }
        }

        /// <summary>
        /// Returns the value/data for the Overdue section of the
        /// Business Insights Window.
        /// </summary>
        public IEnumerable<IBusinessInsightsAgedPayableSummary> IOverdue
        {
            get
            {
                // Matched by Description against label_IOverdue, with the same requirement as
                // IOwn.
                return this.ConstructUIModelList<IBusinessInsightsAgedPayableSummary, UIObjectList<UIBusinessInsightsAgedPayableSummary, IBusinessInsightsAgedPayableSummary>, UIBusinessInsightsAgedPayableSummary>(DataList.Where(s => s.Description == label_IOverdue));
            }
        }

        /// <summary>
        /// Returns the value/data for the Critical section of the
        /// Business Insights Window.
        /// </summary>
        public IEnumerable<UIBusinessInsightsAgedPayableBySupplierSummary> AgedPayablesBySupplier()
        {
            // Fetched from the service on every call, not taken from DataList, using the current
            // aging method.
            var today = DateUtility.TodayForClient();
            return this.ConstructUIModelList<IBusinessInsightsAgedPayableBySupplierSummary, UIObjectList<UIBusinessInsightsAgedPayableBySupplierSummary, IBusinessInsightsAgedPayableBySupplierSummary>, UIBusinessInsightsAgedPayableBySupplierSummary>(ObjectService.GetAgedPayablesBySupplier(_payablesAgingMethodOption, today));
        }

        public void LaunchAgedAnalysis(UIBusinessInsightsAgedPayableBySupplierSummary agedPayableBySupplierSummary)
        { 
            // A null selection is ignored, so no window opens.
            if (agedPayableBySupplierSummary == null)
                return;

            ShowPayableAnalysisWindowCommand.Execute(agedPayableBySupplierSummary.SupplierDataRecordId);
        }

        #endregion

        #region Show Payable Analysis Window

        /// <summary>
        /// The setter allows a different command to be supplied; it must be set before the first
        /// get to take effect.
        /// </summary>
        public IShowPayableAnalysisWindowCommand ShowPayableAnalysisWindowCommand
        {
            get { return _showPayableAnalysisWindowCommand ?? (_showPayableAnalysisWindowCommand = new ShowPayableAnalysisWindowCommand(Presenter, Context)); }
            set { _showPayableAnalysisWindowCommand = value; }
        }

        #endregion
    }
}
