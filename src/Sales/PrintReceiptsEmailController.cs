/*
 * Drives the sales receipt email dialog. It loads email summaries for receipts that match both
 * this tab's filter and the print tab's filter, sorted by payor, and fills each summary's subject
 * and message from company preferences. When sending, it uses either one batch notification or one
 * message per checked receipt, depending on the notification helper. Sent items are saved, then
 * copied into the container for processing. Across reloads it keeps a snapshot of the loaded
 * summaries keyed by id: OnResetData takes the snapshot, and the load-completed handler restores
 * user edits from it and then takes a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.LiveServices.Services;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.PresentationDomain.Container;
using VALNEVIK.Huxley.RF.API;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Setup;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Model.Facades;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.General;
using ApplicationExceptionCode = VALNEVIK.Huxley.API.ExceptionCodes;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    /// <summary>
    /// Receipt (Sales) email dialog.
    /// </summary>
    public class PrintReceiptsEmailController
        : PrintReceiptsControllerBase<
              IPresentationPrintEmailService,
              IPrintReceiptsEmailSummary,
              UIPrintReceiptsEmailSummary>, ICheckedItemController, ICompanyDefaultFormController
    {
        #region Fields

        /// <summary>
        /// Set in CompanyPreferencesUpdated from the remit email subject and body preferences.
        /// </summary>
        private int _emailPreferencesHashCode;
        /// <summary>
        /// Receipts emailed in the most recent send run. The send methods clear it at their start,
        /// then fill it before SaveChanges. SetContainerWithObjectsToProcess reads it.
        /// </summary>
        private readonly IList<UIPrintReceiptsEmailSummary> _emailSentItems = new List<UIPrintReceiptsEmailSummary>();

        /// <summary>
        /// May be injected. If it is still null when SendEmails runs, a NotificationHelper over
        /// Context is created there and kept.
        /// </summary>
        private INotificationHelper _notificationHelper;
        /// <summary>
        /// Snapshot of the loaded summaries keyed by Id, used to put back checked state, subject,
        /// message and addresses after a reload. It holds the same objects as DataList, not copies.
        /// </summary>
        private Dictionary<int, UIPrintReceiptsEmailSummary> _summariesBeforeUpdate;
        /// <summary>
        /// Attachment name shared by the batch and one-by-one send paths.
        /// </summary>
        private const string RECEIPTATTACHMENTNAME = "Receipt.pdf";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintReceiptsEmailController"/> class.
        /// </summary>
        public PrintReceiptsEmailController()
        {
            // Data loads off the UI thread, and the handler below restores cached user edits once
            // each load completes.
            LoadDataOnBackgroundWorker = true;
            OnDataListLoadCompleted += PrintReceiptsEmailController_OnDataListLoadCompleted;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so background loading and the load-completed
        /// handler are wired here too.
        /// </summary>
        public PrintReceiptsEmailController(INotificationHelper notificationHelper) : this()
        {
            _notificationHelper = notificationHelper;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Exposes the internal list itself, so callers see it being cleared and refilled by each
        /// send.
        /// </summary>
        public IList<UIPrintReceiptsEmailSummary> EmailSentItems
        {
            get { return _emailSentItems; }
        }

        #endregion

        /// <summary>
        /// Sends this tab's filter together with the print tab's filter, both converted to DTOs, so
        /// the container reflects both. Returns null when no container comes back.
        /// </summary>
        protected override IEnumerable<IPrintReceiptsEmailSummary> GetDataObjectList()
        {
            var container = Context.GetPrintReceiptContainer(GetAnotherTabFilter().ConvertToDTO(),
                                                             PrintReceiptsFilter.ConvertToDTO());

            return container == null
                       ? null
                       : container.EmailSummaryList.OrderBy(es => es.Payor);
        }

        /// <summary>
        /// Cached context objects are reset first so the recomputed defaults read fresh
        /// preferences. Every loaded summary then gets its default subject and message again, which
        /// overwrites any edits made in the grid.
        /// </summary>
        public void CompanyPreferencesUpdated()
        {
            Context.ResetCachedObjects();
            foreach (var summary in DataList)
            {
                SetDefaultSubjectAndMessage(summary);
            }
            _emailPreferencesHashCode = GetEmailPreferencesHashCode(CompanyPreferences);
        }


        /// <summary>
        /// Does nothing in a print context. Otherwise, after the base setup, it marks the container
        /// action as Send and replaces its email summary list with the business objects of
        /// EmailSentItems only. Pre-validation results for those items are appended to the caller's
        /// results.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container,
                                                                 List<IUIValidationResult> results)
        {
            // Bail if we are in a printing context
            if (Context.IsPrintReceiptContext)
            {
                return;
            }

            base.SetContainerWithObjectsToProcess(container, results);

            var payConversionContainer = container as IPrintReceiptContainer;

            if (payConversionContainer == null)
            {
                return;
            }

            payConversionContainer.CurrentDocumentAction = DocumentAction.Send;
            payConversionContainer.EmailSummaryList = new List<IPrintReceiptsEmailSummary>();

            var validationResults = SaveChangesPreValidateObjectsToSave(EmailSentItems);

            results.AddRange(validationResults);

            // The list was replaced just above, so only items from the last send run reach the
            // container.
            EmailSentItems.ForEach(x => payConversionContainer.EmailSummaryList.Add(x.BusinessObject));
        }

        #region PerformActionWithWaitAnimationSpinner

        /// <summary>
        /// Runs the action synchronously inside the wait animation scope; the using block disposes
        /// the animation even if the action throws.
        /// </summary>
        public void PerformActionWithWaitAnimationSpinner(Action action, bool disableForm = false)
        {
            using (Context.Presenter.CreateWaitAnimation(null, disableForm))
            {
                action.Invoke();
            }
        }

        #endregion

        #region Filter

        /// <summary>
        /// Starts with IsPrinting false and overlays values stored in the session under the email
        /// filter key. It then picks the receipt template whose name matches LastUsedForm, falling
        /// back to the first template, or to null when there are none.
        /// </summary>
        public override UIPrintReceiptsFilter InitializeFilter()
        {
            var filter = new UIPrintReceiptsFilter { IsPrinting = false };
            filter = SessionStore.GetUpdatedIUIObject(StoreKeys.UIPrintReceiptsEmailFilter, filter);
            IEnumerable<FormTemplateDefinition> templates = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Receipt);
            var formname = LastUsedForm;
            var formToDeliver = templates.FirstOrDefault(t => t.FormTemplateName == formname) ?? templates.FirstOrDefault();
            var receiptUIModel = ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(formToDeliver);
            filter.SelectedFormforReceipt = receiptUIModel;
            // From now on, any filter property change revalidates and reloads the list.
            filter.UIPropertyChanged += Filter_PropertyChanged;
            return filter;
        }

        // Call base first and then call your own
        public override void UpdateFilter(UIPrintReceiptsFilter filter)
        {
            base.UpdateFilter(filter);
            // Persists the filter under the email key after the base update, so InitializeFilter
            // restores it next time.
            Context.SessionStore.SetIUIObjectViaListOfProperties(PrintReceiptsFilter, StoreKeys.UIPrintReceiptsEmailFilter);
        }

        #region Another Tab Filter

        public override UIPrintReceiptsFilter GetAnotherTabFilter()
        {
            var emailFilter = new UIPrintReceiptsFilter();

            // Reads the print tab's filter from its own session key into a new instance;
            // GetDataObjectList combines it with this tab's filter.
            return SessionStore.GetUpdatedIUIObject(StoreKeys.UIPrintReceiptsFilter, emailFilter);
        }

        #endregion

        public override void SetFilterFromCache()
        {
            base.SetFilterFromCache();
            // Cached values may have set IsPrinting, so this tab is forced back into email mode
            // after restoring.
            PrintReceiptsFilter.IsPrinting = false;
        }

        private void Filter_PropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            Validate(PrintReceiptsFilter);
            // A reset with true follows every filter change, so the list reloads against the new
            // criteria.
            ResetData(true);
        }
        #endregion

        #region Data Management

        /// <summary>
        /// Ids that were checked before a reset. OnAfterDataListLoaded uses them once and then
        /// nulls them.
        /// </summary>
        private List<int> _oldCheckedItemsId;
        protected override void OnAfterDataListLoaded(UIModelList<UIPrintReceiptsEmailSummary, IPrintReceiptsEmailSummary> list)
        {
            base.OnAfterDataListLoaded(list);

            if (_oldCheckedItemsId != null)
            {
                // Only ids that come back are re-checked; for example, if 4 and 9 were checked and
                // only 9 reloads, only 9 is checked again.
                foreach (var item in list.Where(a => _oldCheckedItemsId.Contains(a.Id)))
                {
                    item.Checked = true;
                }
                _oldCheckedItemsId = null;
            }
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            // Checked ids are captured only while a list is loaded.
            if (IsDataListLoaded)
            {
                _oldCheckedItemsId = DataList.Where(x => x.Checked).Select(x => x.Id).ToList();
            }

            // The summary snapshot is taken before the base reset, so the load-completed handler
            // can restore from it.
            UpdateCachedSummaries();
            base.OnResetData(repopulateOnly);
        }

        #endregion
        #region Emails
        /// <summary>
        /// Clears previous results, makes sure a helper exists, and chooses batch sending when the
        /// helper reports smart email, otherwise one message per item. The chosen action runs under
        /// the spinner, and its closure sets the returned flag.
        /// </summary>
        public bool SendEmails()
        {
            bool emailSend = false;

            EmailSentItems.Clear();

            if (_notificationHelper == null)
            {
                _notificationHelper = new NotificationHelper(Context);
            }

            Action action;
                if (_notificationHelper.IsSmartEmail)
                {
                    action = () =>
                    {
                        emailSend = SendEmailsInOneBatch();
                    };
                }
                else
                {
                    action = () =>
                    {
                        emailSend = SendEmailsOneByOne();
                    };
                }

            PerformActionWithWaitAnimationSpinner(action);          

            return emailSend;
        }
       
        /// <summary>
        /// Builds one NotificationDetail per checked item with a shared template and makes a single
        /// SendNotification call. On success every checked item counts as sent and is saved. On
        /// failure nothing is recorded. Unlike the one-by-one path, items stay checked.
        /// </summary>
        private bool SendEmailsInOneBatch()
        {
            EmailSentItems.Clear();
            var checkedItems = CheckedItems.OfType<UIPrintReceiptsEmailSummary>().ToList();

            // GetTemplate falls back to an empty DotNetReport template when no form is selected.
            var template=GetTemplate();
            var temp = checkedItems.Select(item => GetOnlineEmailDetail(item, template, RECEIPTATTACHMENTNAME)).ToList();

            var emailSent = _notificationHelper.SendNotification(temp, new Dictionary<string, object>());

            if (emailSent)
            {
                EmailSentItems.AddRange(checkedItems);
                SaveChanges(EmailSentItems);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a summary to a notification. The grid email address is the recipient, and the
        /// template's category and subcategory are passed as their string forms.
        /// </summary>
        protected NotificationDetail GetOnlineEmailDetail(UIPrintReceiptsEmailSummary item,FormTemplateDefinition template, string filename)
        {
            return new NotificationDetail(item.Uid,null,item.ReceiptNumber, 
                                          LayoutType.None, ConvertToResourceType(item.ReceiptType),
                                          filename, template.FormTemplateName,
                                          item.Message, item.Subject,
                                          item.GridEmailAddress,
                                          template.TemplateInfo.Category.ToString(),
                                          template.TemplateInfo.SubCategory.ToString());
        }

        private FormTemplateDefinition GetTemplate()
        {
            // Default used when the filter has no selected form or that form has no business
            // object.
            var template = new FormTemplateDefinition(FormTemplateType.DotNetReport);
            var uiModel = PrintReceiptsFilter.SelectedFormforReceipt;
            if (uiModel != null && uiModel.BusinessObject != null)
            {
                template = uiModel.BusinessObject;
            }

            return template;
        }

        /// <summary>
        /// Sends each checked receipt as its own message with a one-copy form attachment. Each
        /// success unchecks the item and records it, and all successes are saved once after the
        /// loop. Items still checked afterwards are failures, and a warning reports how many there
        /// are out of the total.
        /// </summary>
        private bool SendEmailsOneByOne()
        {
            try
            {
                EmailSentItems.Clear();
                var checkedItems = CheckedItems.OfType<UIPrintReceiptsEmailSummary>().ToList();
                var totalCount = checkedItems.Count();
                var template = PrintReceiptsFilter.SelectedFormforReceipt.BusinessObject;
                foreach (var item in checkedItems)
                {
                    var @params = new FormPrintingParams(item.Id) { NoOfCopies = 1 };
                    var attachmentType = ConvertToResourceType(item.ReceiptType);
                    var message = new MessageWithFormParameters()
                        {
                            To = item.GridEmailAddress,
                            Subject = item.Subject,
                            Body = item.Message,
                            PdfFileName = RECEIPTATTACHMENTNAME,
                            ResourceType = attachmentType,
                            FormTemplateDefinition = template,
                            FormPrintingParams = @params
                        };
                    
                    var emailSent = _notificationHelper.SendMessageWithForm(message);

                    if (emailSent)
                    {
                        item.Checked = false;
                        EmailSentItems.Add(item);
                    }
                }

                if (EmailSentItems.Any())
                {
                    SaveChanges(EmailSentItems);
                }

                //check that everything was done
                var checkIfAllWasDone = checkedItems.Where(x => x.Checked).ToList();

                if (checkIfAllWasDone.Any())
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Warning,
                                      string.Format(Languages.SalesPurchasesEmailView_ErrorSendingEmail,checkIfAllWasDone.Count(),totalCount));
                    return false;
                }
                
                return true;
            }
            catch (HuxleyApplicationException huxleyEx)
            {
                // An Outlook-dialog-open error shows an info message and returns true. SaveChanges
                // is not reached for items sent earlier in this run. Any other application
                // exception is rethrown.
                if (huxleyEx.ExceptionCode == ApplicationExceptionCode.Snt_OutlookDialogOpen)
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Info, Languages.EmailOutlook_DialogOpen, Languages.EmailOutlook_DialogOpen_Title);
                    return true;
                }
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Returns one entry per EmailAddressNames value, in the order Enum.GetValues yields them.
        /// A running counter from 1 pairs the n-th value with EmailAddressn, so the second value's
        /// text is its localised name, a space, then EmailAddress2. Values past the fifth get the
        /// localised name only. A null summary returns null.
        /// </summary>
        public List<KeyValuePair<EmailAddressNames, string>> GetEmailAddressNamesList(UIPrintReceiptsEmailSummary summary)
        {
            if (summary == null)
            {
                return null;
            }
            IDictionary<int, string> emailAddressDict = new Dictionary<int, string>();
            emailAddressDict.Add(1, summary.EmailAddress1);
            emailAddressDict.Add(2, summary.EmailAddress2);
            emailAddressDict.Add(3, summary.EmailAddress3);
            emailAddressDict.Add(4, summary.EmailAddress4);
            emailAddressDict.Add(5, summary.EmailAddress5);

            var result = new List<KeyValuePair<EmailAddressNames, string>>();

            int enumOrderCounter = 1;
            foreach (EmailAddressNames emailPurposeName in Enum.GetValues(typeof(EmailAddressNames)))
            {
                if (emailAddressDict.ContainsKey(enumOrderCounter))
                {
                    result.Add(new KeyValuePair<EmailAddressNames, string>(emailPurposeName,
                        emailPurposeName.GetLocalisedText(ProductProfile) + " " + emailAddressDict[enumOrderCounter]));
                }
                else
                {
                    result.Add(new KeyValuePair<EmailAddressNames, string>(emailPurposeName,
                        emailPurposeName.GetLocalisedText(ProductProfile)));
                }
                enumOrderCounter++;
            }

            return result;
        }

        #region Helper methods
        private int GetEmailPreferencesHashCode(IUICompanyPreferences companyPreferences)
        {
            // Only the remit subject and body contribute to the hash.
            var hash = new HashGenerator();
            hash
                .Include(companyPreferences.DefaultRemitEmailSubject)
                .Include(companyPreferences.DefaultRemitEmailBody);
            return hash.GetHashCode();

        }

        /// <summary>
        /// Every item first gets its defaults. If the snapshot holds the same id, the user's
        /// checked state, subject, message and selected address are copied back over those
        /// defaults.
        /// </summary>
        public void ResetEmailInfosWithCachedData()
        {
            foreach (var item in DataList)
            {
                SetDefaultSubjectAndMessage(item);
                if (_summariesBeforeUpdate != null && _summariesBeforeUpdate.ContainsKey(item.Id))
                {
                    var summaryOld = _summariesBeforeUpdate[item.Id];
                    if (summaryOld != null)
                    {
                        item.Checked = summaryOld.Checked;
                        item.Subject = summaryOld.Subject;
                        item.Message = summaryOld.Message;
                        item.SelectedEmailAddress = summaryOld.SelectedEmailAddress;
                        //restore custom value (changed on grid but not set as selection)
                        item.GridEmailAddress = summaryOld.CurrentSelectedEmailAddress == summaryOld.GridEmailAddress ? item.CurrentSelectedEmailAddress : summaryOld.GridEmailAddress;
                    }
                }
            }
        }

        /// <summary>
        /// Message and subject come from the summary's own stored values or the company defaults,
        /// as ReceiptEmailDefaults decides. The company name is empty when there is no context or
        /// company. A non-null receipt number is prefixed, so number 1042 with subject "Thanks"
        /// becomes "Receipt 1042; Thanks".
        /// </summary>
        private void SetDefaultSubjectAndMessage(UIPrintReceiptsEmailSummary summary)
        {
            var customerCompanyName = Context != null && Context.Company != null ? Context.Company.CompanyName : string.Empty;

            summary.Message =
                ReceiptEmailDefaults.ResolveMessage(summary.BusinessObject.EmailBody,
                                                    CompanyPreferences.DefaultReceiptEmailBody);
            var subject = ReceiptEmailDefaults.ResolveSubject(summary.BusinessObject.EmailSubject,
                                                              CompanyPreferences.DefaultReceiptEmailSubject,
                                                              customerCompanyName);

            if (summary.ReceiptNumber != null)
            {
                summary.Subject = string.Format("Receipt {0}; {1}", summary.ReceiptNumber, subject);
                return;
            }
            summary.Subject = subject;
        }

        private void PrintReceiptsEmailController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            // Edits are restored first, then the snapshot is dropped and rebuilt from the new
            // list, so a later reload can restore them again.
            ResetEmailInfosWithCachedData();
            _summariesBeforeUpdate = null;
            UpdateCachedSummaries(); //need that for second editing
        }
        /// <summary>
        /// Updates the email address on card.
        /// </summary>
        /// <param name="emailAddress">The email address.</param>
        /// <param name="emailNumber">The email number.</param>
        /// <param name="summary">The summary.</param>
        public void UpdateEmailAddressOnCard(string emailAddress, int emailNumber, UIPrintReceiptsEmailSummary summary)
        {
            // Card addresses are keyed by emailNumber + 1, so emailNumber 0 writes address key 1.
            // A missing address is created first. The card is saved and the summary's current
            // selection is updated to the new email. Nothing happens when the service or the card
            // is null.
            var service = Context.CreateService<ICardService>(false);
            if (service != null)
            {
                var card = service.GetItemById(summary.CardId);
                if (card != null)
                {
                    IAddress emailAddressInstance;
                    if (!card.Addresses.ContainsKey(emailNumber + 1))
                    {
                        card.Addresses.Add(emailNumber + 1, service.GetNewAddress());
                        emailAddressInstance = card.Addresses[emailNumber + 1];
                    }
                    else
                    {
                        emailAddressInstance = card.Addresses[emailNumber + 1];
                    }

                    if (emailAddressInstance != null)
                    {
                        emailAddressInstance.Email = emailAddress;
                        service.UpdateItem(card);
                        summary.CurrentSelectedEmailAddress = emailAddress;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the snapshot from DataList. When ids repeat, the last item wins. Because the
        /// stored entries are the live objects, later grid edits show up in the snapshot too.
        /// </summary>
        private void UpdateCachedSummaries()
        {
            if (_summariesBeforeUpdate == null)
            {
                _summariesBeforeUpdate = new Dictionary<int, UIPrintReceiptsEmailSummary>();
            }
            _summariesBeforeUpdate.Clear();
            foreach (var item in DataList)
            {
                if (!_summariesBeforeUpdate.ContainsKey(item.Id))
                    _summariesBeforeUpdate.Add(item.Id, item);
                else
                    _summariesBeforeUpdate[item.Id] = item;
            }
        }

        /// <summary>
        /// CreditCard and Eftpos map to their receipt document types; any other receipt type gets
        /// the enum's default value.
        /// </summary>
        private EmailResourceType ConvertToResourceType(PrintingReceiptType type)
        {
            switch (type)
            {
                case PrintingReceiptType.CreditCard:
                    {
                        return EmailResourceType.CreditCardReceiptDocument;
                    }

                case PrintingReceiptType.Eftpos:
                    {
                        return EmailResourceType.EftposReceiptDocument;
                    }
                default:
                    return default(EmailResourceType);
            }
        }
        #endregion
    }
}
