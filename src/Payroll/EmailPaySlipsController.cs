/*
 * Lists employee payment events whose pay slips can be emailed, filtered by a filter object loaded
 * from the session store, and emails the rows the user has checked. Any change to that filter
 * resets the data list, and the chosen form template is stored per company as the last used form.
 * SendEmails picks one of two paths based on the notification helper: a single batch notification
 * built from online template details, or one message with a generated PDF per employee. Both paths
 * collect successful rows in EmailSentItems, uncheck them and record the EmailedPaySlip action
 * against their ids. Neither path checks addresses, so EnsureAllEmployeesHaveEmailAddresses can be
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.Exceptions;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public class EmailPaySlipsController : BaseControllerBusinessObject<IPresentationPayrollService, IEmployeePaymentEventSummary, UIEmployeePaymentEventSummary>, ICheckedItemController, ICompanyDefaultFormController
    {
        #region Fields
        private INotificationHelper _notificationHelper;
        private IEmployeePaymentEventService _employeePaymentEventService;
        private IEmployeePayrollDetailsService _employeePayrollDetailsService;
        /// <summary>
        /// The same list instance is exposed through EmailSentItems and is cleared at the start of
        /// every send, so it only reflects the most recent send.
        /// </summary>
        private readonly IList<UIEmployeePaymentEventSummary> _emailSentItems = new List<UIEmployeePaymentEventSummary>();
        private UIPrintEmailPaySlipsFilter _printEmailPaySlipsFilter;
        private ICompanyDefaultFormClientService _companyDefaultFormClientService;
        #endregion

        #region Constructor
        public EmailPaySlipsController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        /// <summary>
        /// Both constructors set LoadDataOnBackgroundWorker. The helper passed here is replaced by
        /// a new NotificationHelper every time SendEmails runs.
        /// </summary>
        public EmailPaySlipsController(INotificationHelper notificationHelper)
        {
            LoadDataOnBackgroundWorker = true;
            _notificationHelper = notificationHelper;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Reading PrintEmailPaySlipsFilter here creates and loads the filter on first use. A
        /// custom list value that is not chosen is passed to the service as a null id.
        /// </summary>
        protected override IEnumerable<IEmployeePaymentEventSummary> GetDataObjectList()
        {
            int? customList1ValueId = null;
            int? customList2Valued = null;
            int? customList3ValuedId = null;

            if (PrintEmailPaySlipsFilter.CustomList1Value != null)
                customList1ValueId = PrintEmailPaySlipsFilter.CustomList1Value.Id;

            if (PrintEmailPaySlipsFilter.CustomList2Value != null)
                customList2Valued = PrintEmailPaySlipsFilter.CustomList2Value.Id;

            if (PrintEmailPaySlipsFilter.CustomList3Value != null)
                customList3ValuedId = PrintEmailPaySlipsFilter.CustomList3Value.Id;

           
            var employeePaySlips = ObjectService.GetEmployeePaySlipsToBeEmailed(
                PrintEmailPaySlipsFilter.CardId,
                PrintEmailPaySlipsFilter.ChequeFromId,
                PrintEmailPaySlipsFilter.ChequeToId,
                customList1ValueId,
                customList2Valued,
                customList3ValuedId,
                PrintEmailPaySlipsFilter.FromDate,
                PrintEmailPaySlipsFilter.ToDate,
                PrintEmailPaySlipsFilter.Identifiers,
                 PrintEmailPaySlipsFilter.SelectUnprintedOnly
                );

            // Rows are ordered by payee name. OrderBy is deferred, so the sort runs when the
            // caller enumerates the result.
            return employeePaySlips.OrderBy(ps => ps.Payee);
        }
        #endregion
        #region Other

        /// <summary>
        /// A list of employee items for whom the email was successfully sent
        /// </summary>
        public IList<UIEmployeePaymentEventSummary> EmailSentItems
        {
            get { return _emailSentItems; }
        }

        /// <summary>
        /// Marks every given payment event with DocumentAction.EmailedPaySlip in one service call,
        /// using only the ids.
        /// </summary>
        public void SaveSentEmailActions(IEnumerable<UIEmployeePaymentEventSummary> employeePayments)
        {
            EmployeePaymentEventService.UpdateDocumentActionPerformed(employeePayments.Select(e => e.Id).ToList(), DocumentAction.EmailedPaySlip);
        }

        /// <summary>
        /// Both services are created from Context on first access and then reused for the life of
        /// the controller.
        /// </summary>
        private IEmployeePaymentEventService EmployeePaymentEventService
        {
            get { return _employeePaymentEventService ?? (_employeePaymentEventService = Context.CreateService<IEmployeePaymentEventService>()); }
        }
        private IEmployeePayrollDetailsService EmployeePayrollDetailsService
        {
            get { return _employeePayrollDetailsService ?? (_employeePayrollDetailsService = Context.CreateService<IEmployeePayrollDetailsService>()); }
        }

        /// <summary>
        /// Stores the address as the employee's pay slip email in the payroll details. If no
        /// payroll details exist for the card, it throws before anything is updated.
        /// </summary>
        public void UpdateEmailAddressInEmployeeCard(int cardId, string emailAddress)
        {
            var employeeDetails = EmployeePayrollDetailsService.GetEmployeePayrollDetailsByEmployee(cardId);
            if (employeeDetails == null)
                throw new HuxleyApplicationException(ExceptionCodes.AddressAutoCompleteServerSearchManyResultsNotFound);
            employeeDetails.PaySlipEmail = emailAddress;
            EmployeePayrollDetailsService.UpdateItem(employeeDetails);
        }

        #endregion

        #region Filter
        /// <summary>
        /// On first access, the filter is restored from the session store under
        /// EmailedPaySlipsFilterData and hooked to FilterPropertyChanged. A filter assigned through
        /// the setter is stored as given and is not hooked here.
        /// </summary>
        public UIPrintEmailPaySlipsFilter PrintEmailPaySlipsFilter
        {
            get
            {
                if (_printEmailPaySlipsFilter == null)
                {
                    _printEmailPaySlipsFilter = new UIPrintEmailPaySlipsFilter();
                     _printEmailPaySlipsFilter = Context.SessionStore.GetUpdatedIUIObject(StoreKeys.EmailedPaySlipsFilterData, _printEmailPaySlipsFilter);
                    // Register for property changed events
                    _printEmailPaySlipsFilter.UIPropertyChanged += FilterPropertyChanged;
                }
                return _printEmailPaySlipsFilter;
            }
            set
            {
                _printEmailPaySlipsFilter = value;
            }
        }

        /// <summary>
        /// Any filter property change reloads the data list. SetFilterParameter suppresses these
        /// events while it swaps the template.
        /// </summary>
        private void FilterPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            ResetData(true);
        }

        #endregion
        #region ICheckedItemController Members

        /// <summary>
        /// Each DataList item must implement IUICheckable, otherwise the Cast throws when the
        /// result is enumerated.
        /// </summary>
        public IEnumerable<IUICheckable> CheckedItems
        {
            get { return DataList.Cast<IUICheckable>().Where(s => s.Checked); }
        }

        #endregion

        #region ICompanyDefaultFormController Members

        /// <summary>
        /// The context cache is reset before CompanyPreferences is read in the loop. Every row's
        /// subject and message is then overwritten with the company defaults, including text the
        /// user has edited.
        /// </summary>
        public void CompanyPreferencesUpdated()
        {
            Context.ResetCachedObjects();
            foreach (UIEmployeePaymentEventSummary employeePaymentEventSummary in DataList)
            {
                employeePaymentEventSummary.Subject = CompanyPreferences.DefaultPaySlipEmailSubject;
                employeePaymentEventSummary.Message = CompanyPreferences.DefaultPaySlipEmailBody;
            }
        }

        /// <summary>
        /// After the update, the filter's FormTemplateDefinition must be non-null, because its name
        /// is written to LastUsedForm straight away. SetFilterParameter is only called when that
        /// definition differs (by !=) from the one passed in.
        /// </summary>
        public void UpdateFilter(UIPrintEmailPaySlipsFilter filter)
        {
            PrintEmailPaySlipsFilter.UpdateFilter(filter);
            LastUsedForm = PrintEmailPaySlipsFilter.FormTemplateDefinition.FormTemplateName;
            if (PrintEmailPaySlipsFilter.FormTemplateDefinition != filter.FormTemplateDefinition)
            {
                SetFilterParameter();
            }
        }

        /// <summary>
        /// Works on the backing field directly, so PrintEmailPaySlipsFilter must have been read or
        /// set first. The finally block restores change events even on the early return.
        /// </summary>
        public void SetFilterParameter()
        {
            try
            {
                _printEmailPaySlipsFilter.SuppressUIPropertyChanged = true;
                string formName = LastUsedForm;

                // The current template already matches the stored last used form name, so nothing
                // is changed.
                if (_printEmailPaySlipsFilter.FormTemplateDefinition != null && _printEmailPaySlipsFilter.FormTemplateDefinition.FormTemplateName == formName)
                {
                    return;
                }
              
                  List<FormTemplateDefinition> allpaySlipTemplates = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Payroll).ToList();

                  // If no payroll template has the stored name, for example because the stored
                  // value is empty, the first payroll template is used instead.
                  FormTemplateDefinition lastUsedTemplate =
                      allpaySlipTemplates.FirstOrDefault(t => t.FormTemplateName == formName) ??
                      allpaySlipTemplates.FirstOrDefault();

                  _printEmailPaySlipsFilter.FormTemplateDefinition = ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(lastUsedTemplate);
            }
            finally
            {
                _printEmailPaySlipsFilter.SuppressUIPropertyChanged = false;
            }
        }

        /// <summary>
        /// The value is kept by the company default form service under
        /// CompanyDefaultFormType.EmailedPaySlips.
        /// </summary>
        private string LastUsedForm
        {
            get { return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.EmailedPaySlips); }
            set { CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.EmailedPaySlips, value); }

        }

        /// <summary>
        /// Created lazily from Context. The setter lets another implementation be supplied.
        /// </summary>
        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            get { return _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(Context)); }
            set { _companyDefaultFormClientService = value; }
        }
        #endregion
        #region Send Emails
        /// <summary>
        /// Method checks for the checked employees and ensures that all of them have mandatory email information
        /// If there is an employee with no email address, this method will invoke the action specified
        /// </summary>
        /// <param name="notFoundEmailAddresscallback"></param>
        public bool EnsureAllEmployeesHaveEmailAddresses(Action<UIEmployeePaymentEventSummary> notFoundEmailAddresscallback)
        {
            // Only the first checked row with a null or empty address reaches the callback. For
            // example, with checked rows A (has an address), B (empty) and C (empty), the callback
            // gets B only and the method returns false. With nothing checked, it returns true.
            var checkedItem = DataList.Where(e => e.Checked).ToList().FirstOrDefault(e => string.IsNullOrEmpty(e.EmailAddress));
            if (checkedItem != null)
            {
                notFoundEmailAddresscallback(checkedItem);
                return false;
            }
            return true;
        }


        /// <returns>true when all the emails have been sent</returns>
        public bool SendEmails()
        {
            // Set from inside the lambda. This works because PerformActionWithWaitAnimationSpinner
            // invokes the action before returning.
            bool sendEmailResult = false;

            EmailSentItems.Clear();

            _notificationHelper = new NotificationHelper(Context);
            Action actionToPerform = null;
            // IsSmartEmail selects the batch path with online templates. Otherwise each employee
            // is sent a separate message with a rendered PDF.
            if (_notificationHelper.IsSmartEmail){
                actionToPerform = () =>
                {
                    sendEmailResult = SendEmailsInOneBatch();
                };
            }
            else
            {
            
                actionToPerform = () =>
                {                                                                                  
                   sendEmailResult = SendEmailsOneByOne();
                };
            }

            //Execute the action
            PerformActionWithWaitAnimationSpinner(actionToPerform);

            return sendEmailResult;
        }
        /// <summary>
        /// Send email with online template
        /// </summary>
        private bool SendEmailsInOneBatch()
        {
            // Results are all or nothing. If SendNotification returns false, no row is recorded
            // and every row stays checked. If nothing is checked, an empty detail list is still
            // sent.
            EmailSentItems.Clear();

            List<UIEmployeePaymentEventSummary> collection = CheckedItems.OfType<UIEmployeePaymentEventSummary>().ToList();

            FormTemplateDefinition template =  GetTemplate();
        
            var details = collection.Select(item => GetOnlineEmailDetail(item, template, "paySlip.pdf")).ToList();
            // The batch is sent with an empty attachment dictionary.
            var attachedContents = new Dictionary<string, object>();
          
            bool returnValue =_notificationHelper.SendNotification(details, attachedContents);

            if (returnValue)
            {
                // With three checked rows and a successful send, all three are added to
                // EmailSentItems, unchecked, and saved as emailed in one call.
                collection.ForEach(x =>
                                       {
                                           EmailSentItems.Add(x);
                                           x.Checked = false;
                                       });
                SaveSentEmailActions(EmailSentItems);
            }
            return returnValue;
        }

        /// <summary>
        /// Send email with classic template
        /// </summary>
        private bool SendEmailsOneByOne()
        {
            try
            {
                EmailSentItems.Clear();

                // Uses the same template choice as the batch path, falling back to the PaySlip
                // type when none is chosen.
                FormTemplateDefinition template = GetTemplate();

                // The checked rows are copied with ToList before the loop, because unchecking a
                // row inside the loop changes the Where condition.
                foreach (var item in DataList.Where(e => e.Checked).ToList())
                {
                    FormPrintingParams printingParms = new FormPrintingParams(item.Id)
                    {
                        Uid = item.Uid
                    };
                    
                    var  message = new MessageWithFormParameters { To = item.EmailAddress, Subject = item.Subject, Body = item.Message, PdfFileName = "paySlip.pdf", ResourceType = EmailResourceType.Printing, FormTemplateDefinition = template, FormPrintingParams = printingParms, EntityUid = item.Uid };

                    // A failed send leaves the row checked so it can be retried. For example, if
                    // the second of three rows fails, EmailSentItems holds two rows and the method
                    // still returns true.
                    if (_notificationHelper.SendMessageWithForm(message))
                    {
                        EmailSentItems.Add(item);
                        item.Checked = false;
                    }
                }

                // Recording is skipped when nothing was sent. If an exception escapes mid-loop,
                // rows sent earlier stay in EmailSentItems and unchecked but are not recorded.
                if (EmailSentItems.Any())
                {
                    SaveSentEmailActions(EmailSentItems);
                }

                return true;
            }
            catch (HuxleyApplicationException ex)
            {
                // This exception code only shows an information dialog and is reported as success.
                // Any other application exception is rethrown unchanged.
                if (ex.ExceptionCode == ExceptionCodes.EmailManagerCommunicationOpenEmailClient)
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Info, Languages.EmailOutlook_DialogOpen, Languages.EmailOutlook_DialogOpen_Title);
                    return true;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The template chosen in the filter is used only when it has a business object. Otherwise
        /// a new PaySlip type definition is returned.
        /// </summary>
        private FormTemplateDefinition GetTemplate()
        {
            var returnValue = new FormTemplateDefinition(FormTemplateType.PaySlip);
            UIFormTemplateDefinition  uiTemplate = PrintEmailPaySlipsFilter.FormTemplateDefinition;
            if (uiTemplate != null && uiTemplate.BusinessObject!= null)
            {
                returnValue = uiTemplate.BusinessObject;
            }
            return returnValue;
        }

        /// <summary>
        /// The template's TemplateInfo must be non-null, because its Category and SubCategory are
        /// turned into strings for the notification.
        /// </summary>
        protected NotificationDetail GetOnlineEmailDetail(UIEmployeePaymentEventSummary item,  FormTemplateDefinition template, string filename)
        {
            return new NotificationDetail(item.Uid, null, item.ChequeNumber, LayoutType.None, EmailResourceType.Printing, filename, template.FormTemplateName,
                    item.Message, item.Subject, item.EmailAddress,
                     template.TemplateInfo.Category.ToString(),
                     template.TemplateInfo.SubCategory.ToString());
        }

      
        /// <summary>
        /// The wait animation is disposed when the action returns or throws. The action runs
        /// synchronously on the calling thread, and disableForm is passed through to the presenter.
        /// </summary>
        public void PerformActionWithWaitAnimationSpinner(Action action, bool disableForm = false)
        {
             using (Context.Presenter.CreateWaitAnimation(null, disableForm))
            {
                action.Invoke();
            }
        }

        #endregion
    }
}
