/*
 * Drives a sent-email log screen: it holds a date range and a set of selected email types, builds
 * the email-type choices a combo box shows, and loads the matching log projections. Setting any of
 * the three filter properties raises FilterPropertyChanged. The data load goes through
 * FilterRecord, which hands the current filters to a SentEmailLogFilterHandler and reads back its
 * ProjectionFilterResult. The type choices depend on the current user's entitlements and on
 * product and region, and are computed once per controller. Tooltip text for queued or failed
 * deliveries is built from a row's per-recipient delivery statuses.
 */
namespace VALNEVIK.Huxley.UI.Controllers.SmartEmail
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using VALNEVIK.ARLive.Dynamic;
    using VALNEVIK.Huxley.API.ApplicationServices.Container;
    using VALNEVIK.Huxley.API.Configuration;
    using VALNEVIK.Huxley.API.Entities.Notification;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Extensions;
    using VALNEVIK.Huxley.API.Projections;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Model;
    using VALNEVIK.Huxley.UI.Model.Context.ARLive;
    using VALNEVIK.Huxley.UI.Model.Facades.SmartEmail;
    using VALNEVIK.Huxley.UI.Resources;
    using VALNEVIK.Huxley.Utilities;

    public class SentEmailLogController : BaseControllerBusinessObject<ISentEmailLogProjection, UISmartEmailDetailLog>
    {
        #region Properties

        /// <summary>
        /// Narrows the base context with an as-cast, so this is null when the base context is not
        /// an ISendEmailLogContext.
        /// </summary>
        public ISendEmailLogContext Context
        {
            get { return base.Context as ISendEmailLogContext; }
        }

        /// <summary>
        /// Creates a SentEmailLogFilterHandler on first read if none has been assigned; an assigned
        /// handler is used instead, including by FilterRecord.
        /// </summary>
        public new ISentEmailLogFilterHandler SentEmailLogFilterHandler
        {
            get
            {
                return _sentEmailLogFilterHandler ?? (_sentEmailLogFilterHandler = new SentEmailLogFilterHandler());
            }
            set
            {
                _sentEmailLogFilterHandler = value; 
            }
        }

        /// <summary>
        /// Built once and cached. The first entry, labelled All, has every type the user may see as
        /// its key, followed by one single-element entry per type. Keys are arrays, so the
        /// dictionary compares them by reference, and a lookup only matches the same array
        /// instance, such as the combo box's selected value.
        /// </summary>
        public IDictionary<EmailResourceType[], string> EmailTypeFilterList
        {
            get
            {
                if (_emailTypeFilterList == null)
                {
                    var tempFilter = EmailTypeFilterDictBasedOnEntitlementAndProduct();
                    var filter = new Dictionary<EmailResourceType[], string>();
                    filter.Add(tempFilter.Keys.ToArray(), "All");

                    foreach (var element in tempFilter)
                    {
                        filter.Add(new[] { element.Key }, element.Value);
                    }
                    
                    _emailTypeFilterList = filter;
                }

                return _emailTypeFilterList;
            }
        }

        /// <summary>
        /// Each filter setter stores the value and then raises FilterPropertyChanged with null
        /// event args, even when the value is unchanged.
        /// </summary>
        public DateTime DateFrom
        {
            get
            {
                return _dateFrom;
            }
            set
            {
                _dateFrom = value;
                if (FilterPropertyChanged != null)
                    FilterPropertyChanged(this, null);
            }
        }

        public DateTime DateTo
        {
            get
            {
                return _dateTo;
            }
            set
            {
                _dateTo = value;
                if (FilterPropertyChanged != null)
                    FilterPropertyChanged(this, null);
            }
        }

        public EmailResourceType[] SelectedEmailResourceTypeFilters
        {
            get
            {
                return _selectedEmailResourceTypeFilters;
            }
            set
            {
                _selectedEmailResourceTypeFilters = value;
                if (FilterPropertyChanged != null)
                    FilterPropertyChanged(this, null);
            }
        }

        #endregion
        #region Fields

        private ISentEmailLogFilterHandler _sentEmailLogFilterHandler;
        private IDictionary<EmailResourceType[], string> _emailTypeFilterList;
        private DateTime _dateFrom;
        private DateTime _dateTo;
        /// <summary>
        /// Starts null, so no type filter is chosen until the combo box or a caller sets one.
        /// </summary>
        private EmailResourceType[] _selectedEmailResourceTypeFilters = null;
        #endregion

        #region Events

        public event EventHandler FilterPropertyChanged;
        #endregion
        #region Constructor

        /// <summary>
        /// The default range is set here, before any handler can subscribe, so no
        /// FilterPropertyChanged fires during construction.
        /// </summary>
        public SentEmailLogController()
        {
            LoadDataOnBackgroundWorker = true;
            InitEmailSendType();
        }
        #endregion
        #region Methods

        /// <summary>
        /// Binds the combo box through the caller's setters: the value member is the dictionary
        /// Key, which is the EmailResourceType array, and the display member is the label.
        /// </summary>
        public void SetupSendEmailTypeComboBox(Action<string> setUpValueMember, Action<string> setupDisplayMember, Action<IDictionary<EmailResourceType[], string>> setupDataSource,Action<bool> setupCauseValidation)
        {
            setUpValueMember("Key");
            setupDisplayMember("Value");
            setupDataSource(EmailTypeFilterList);
            setupCauseValidation(false);

        }

        /// <summary>
        /// The base data load goes through FilterRecord, so it uses whatever filters are set at
        /// that moment.
        /// </summary>
        protected override IEnumerable<ISentEmailLogProjection> GetDataObjectList()
        {
            return FilterRecord();
        }

        public IEnumerable<ISentEmailLogProjection> FilterRecord()
        {
            SentEmailLogFilterHandler.FilterRecord(DateFrom,  DateTo, SelectedEmailResourceTypeFilters, Context);
            // Reading the property on the line above has already created the handler, so the field
            // is not null here. If the context returns no projections, the handler leaves
            // ProjectionFilterResult as it was, and the previous result comes back.
            return _sentEmailLogFilterHandler.ProjectionFilterResult;
        }

        private void InitEmailSendType()
        {
            // The range defaults to today: from the client's current date up to the end of the
            // client's current day.
            DateFrom = DateUtility.TodayForClient();
            DateTo = DateUtility.GetEndOfDay(DateUtility.NowForClient());
        }

        /// <summary>
        /// return email type enum and description.
        /// email type relates to the document type that was emailed. For example, statement, credit, invoice... etc
        /// Some email type is only enabled in some conditions
        /// </summary>
        internal IDictionary<EmailResourceType, string> EmailTypeFilterDictBasedOnEntitlementAndProduct()
        {
            // Copies the shared type dictionary so the removals below stay local to this call.
            var emailTypeDict = new Dictionary<EmailResourceType, string>(ExtensionMethods.EmailResourceTypeDict);
            // Only an entitlement answer of No removes an entry; any other HasEntitlement value
            // keeps it. Pro approver timesheets are also removed for the two named products and
            // the OnlineBusinessManager region, whatever the entitlement.
            if (Context.CurrentUser.HasEntitlement(SystemEntitlementId.ProApproversApproveTimesheets) == HasEntitlement.No
                || ProductCode == ProductCode.AccountRightPlatinum
                || ProductCode == ProductCode.AccountRightBasic
                || ComplianceRegion == ComplianceRegion.OnlineBusinessManager)
                emailTypeDict.Remove(EmailResourceType.Timesheets_Proapprover);

            if (Context.CurrentUser.HasEntitlement(SystemEntitlementId.ProApproversApproveExpenseClaims) == HasEntitlement.No
                || ProductCode == ProductCode.AccountRightPlatinum
                || ProductCode == ProductCode.AccountRightBasic
                || ComplianceRegion == ComplianceRegion.OnlineBusinessManager)
                emailTypeDict.Remove(EmailResourceType.ExpenseClaims_Proapprover);

            // Without purchases access, all three purchase-side document types are dropped
            // together.
            if (Context.CurrentUser.HasEntitlement(SystemEntitlementId.CanAccessPurchases) == HasEntitlement.No)
            {
                emailTypeDict.Remove(EmailResourceType.Purchase);
                emailTypeDict.Remove(EmailResourceType.Quote);
                emailTypeDict.Remove(EmailResourceType.PurchaseReturn);
            }

            if (Context.CurrentUser.HasEntitlement(SystemEntitlementId.CanViewSales) == HasEntitlement.No)
                emailTypeDict.Remove(EmailResourceType.Statement);

            if (Context.CurrentUser.HasEntitlement(SystemEntitlementId.CanAccessTimeBilling) == HasEntitlement.No)
                emailTypeDict.Remove(EmailResourceType.Sales_Order);

            if (Context.CurrentUser.HasEntitlement(SystemEntitlementId.CanViewAndCreateExpenseClaims) == HasEntitlement.No)
                emailTypeDict.Remove(EmailResourceType.Sales_Invoice);

            if (Context.CurrentUser.HasEntitlement(SystemEntitlementId.CanAccessPayroll) == HasEntitlement.No)
                emailTypeDict.Remove(EmailResourceType.Payslip);

            return emailTypeDict;
        }
        #endregion

        #region Event Handlers
        public void InitBinding<T>(Action<T> action, T t)
        {
            action(t);
        }
        #endregion
        #region Tooltip header and message generator
        public void BuildDeliveryStatusToolTip(UISmartEmailDetailLog uiObj, out string header, out string body)
        {
            header = "";
            body = "";

            Func<EmailDeliveryInfo, string> successfulDeliveryFunc = e => { return e.Email; };
            Func<EmailDeliveryInfo, string> deliveryError = e => { return e.Status; };

            switch (uiObj.KeyDeliveryStatus)
            {
                case EmailDeliveryStatus.Queued:
                    var successfulDeliveryStrings = GetCombinedString(uiObj.DeliveryStatuses.Where(c => UISmartEmailDetailLog.GetEmailDeliveryStatus(c.Status) == EmailDeliveryStatus.Queued), successfulDeliveryFunc);
                    header = Languages.SendEmailQueued_Header;
                    body = Languages.SendEmailQueued_Message;
                    break;
                case EmailDeliveryStatus.Failed:
                    var failedDel = uiObj.DeliveryStatuses.Where(c => UISmartEmailDetailLog.GetEmailDeliveryStatus(c.Status) == EmailDeliveryStatus.Failed);
                    var failedDeliveryStrings = GetCombinedString(failedDel, successfulDeliveryFunc);
                    var failedDeliveryEror = GetCombinedString(failedDel, deliveryError);
                    header = Languages.SendEmailFail_Header;
                    body = string.Format(Languages.SendEmailFail_Message, failedDeliveryStrings, failedDeliveryEror);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Joins the selected value of each item with commas, then drops the trailing comma: for
        /// items a and b it builds a,b, and for no items it returns an empty string.
        /// </summary>
        private static string GetCombinedString(IEnumerable<EmailDeliveryInfo> emailsDeliveryInfos, Func<EmailDeliveryInfo, string> successfulDeliveryFunc)
        {
            var sb = new StringBuilder();
            foreach (var emailDelivery in emailsDeliveryInfos)
            {
                sb.Append(successfulDeliveryFunc(emailDelivery));
                sb.Append(",");
            }
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }
        #endregion
    }

}
